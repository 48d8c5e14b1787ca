/*
 * At start, applies the stored language to the localization system by its English name. If no
 * language was ever chosen, it opens the language selection window from the main menu.
 */
using UnityEngine;

/// <summary>
/// Klasa odpowiedzialna za inicjalizację systemu językowego gry.
/// </summary>
public class LanguageManager : MonoBehaviour {

    [SerializeField]
    private MainMenuNavigator mainMenuNavigator;

    [SerializeField]
    private MainMenuWindowTemplate languageSelectionWindow;
    
    private void Start()
    {
        string languageName = GlobalConsts.GetEnglishLanguageName(GlobalPrefs.Language);
        
        Localization.language = languageName;
		
        if (!GlobalPrefs.IsAnyLanguageSet)
        {
            mainMenuNavigator.SwitchFromMainMenuToWindow(languageSelectionWindow);
        }
    }
}
