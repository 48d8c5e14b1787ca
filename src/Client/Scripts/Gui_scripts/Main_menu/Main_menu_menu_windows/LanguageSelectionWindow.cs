/*
 * Lets the player choose a language from a set of toggles, where toggle i stands for Language
 * value i + 1. Leaving the window stores a changed choice and reloads the main menu scene. If the
 * choice is unchanged, it goes back as usual.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSelectionWindow : MainMenuWindowTemplate {

	[SerializeField]
	private ToggleGroup languageOptionsContainer;

	[SerializeField]
	private List<LanguageToggle> languagesToggles;

	// Use this for initialization
	protected void Start () {
		
		base.Start();
	}

	protected void OnEnable()
	{
		base.OnEnable();

		updateLanguageSelection();

		// When the window is opened from the main menu the previous window is null, so only
		// confirm is shown; otherwise only back is shown. ReferenceEquals tests for a real null
		// rather than Unity's destroyed-object equality.
		backButton.gameObject.SetActive(!object.ReferenceEquals(previousWindow, null));
		confirmButton.gameObject.SetActive(object.ReferenceEquals(previousWindow, null));
	}

	protected void OnDisable()
	{
		base.OnDisable();
	}

	protected void OnDestroy()
	{
		base.OnDestroy();
	}

	#region PRIVATE_METHODS
	protected override void OnConfirmButtonClicked()
	{
		// Confirm and back share the same save-or-return logic.
		OnBackButtonClicked();
	}

	protected override void OnBackButtonClicked()
	{
		// Stays 0 if no toggle is on. Otherwise the first toggle that is on gives i + 1.
		int languageIndex = 0;

		for (int i = 0; i < languagesToggles.Count; ++i)
		{
			if (languagesToggles[i].IsOn)
			{
				languageIndex = i + 1;
				break;
			}
		}

		int selectedLanguageIndex = (int)GlobalPrefs.Language;

		if (languageIndex != selectedLanguageIndex)
		{
			GlobalPrefs.Language = (Language)languageIndex;
				
			// A changed language reloads the main menu scene instead of returning to the previous
			// window.
			SceneLoader.Instance.LoadMainMenu(WindowToLoad.MainMenu);
		}
		else
		{
			base.OnBackButtonClicked();
		}
	}

	private void updateLanguageSelection()
	{
		int languageCount = Localization.knownLanguages.Length;

		if (languagesToggles.Count != languageCount)
		{
			Debug.LogError("Różna ilość radio-buttonów od ilości dostępnych języków!");
		}

		for (int i = 0; i < languageCount && i < languagesToggles.Count; ++i)
		{
			languagesToggles[i].SetLanguage((Language)(i + 1));
		}
			
		int languageIndex = 0;

		if (GlobalPrefs.IsAnyLanguageSet)
		{
			// A stored value of 3 selects toggle 2. With no stored language, toggle 0 is switched
			// on.
			languageIndex = (int)GlobalPrefs.Language - 1;
		}

		languagesToggles[languageIndex].IsOn = true;
	}
	#endregion
}
