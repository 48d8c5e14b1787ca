/*
 * Settings screen that mirrors GlobalPrefs. OnEnable copies every stored value into the sliders
 * and toggles. The public OnToggleCheckChange and OnSliderValueChange handlers write changes back,
 * telling controls apart by reference. Buttons lead to the language, account and login windows
 * through switchToWindow from the base class. A reset clears PlayerPrefs and reloads the main
 * menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class SettingsWindow : MainMenuWindowTemplate
{
    [SerializeField]
    private MainMenuWindowTemplate languageSelectionWindow = null;

    [SerializeField]
    private MultiplayerLoginWindow multiplayerLoginWindow = null;

    [SerializeField]
    private MainMenuWindowTemplate manageAccountSettingsWindow = null;

    [SerializeField]
    private Button manageAccountButton = null;

    [SerializeField]
    private Button chooseLanguageButton = null;

    [SerializeField]
    private Button resetSettingsButton = null;

    [SerializeField]
    private Slider musicSlider = null;

    [SerializeField]
    private Slider soundFxSlider = null;

    [SerializeField]
    private Toggle pushNotifiactionsAllowedToggle = null;

    [SerializeField]
    private Toggle force60FPSToggle = null;

    [SerializeField]
    private Toggle gameInstructorMessagesToggle = null;

    [SerializeField]
    private Toggle actionsCardsDescriptionsToggle = null;

    [SerializeField]
    private Toggle colorblindModeToggle = null;
    

    protected void Awake()
    {
        base.Awake();

        if (!ReferenceEquals(manageAccountButton, null))
        {
            manageAccountButton.onClick.AddListener(() => {
                OnManageAccountButtonClicked();
            });
        }

        if (!ReferenceEquals(chooseLanguageButton, null))
        {
            chooseLanguageButton.onClick.AddListener(() => {
                OnLanguageButtonClicked();
            });
        }

        if (!ReferenceEquals(resetSettingsButton, null))
        {
            resetSettingsButton.onClick.AddListener(() => {
                OnResetSettingsClicked();
            });

            // The reset button gets a click listener but is hidden right away, so it cannot be
            // clicked unless something shows it later.
            resetSettingsButton.gameObject.SetActive(false);
        }
    }

    protected void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        base.OnEnable();
        updateControls();
    }

    protected void OnDisable()
    {
        base.OnDisable();
    }


    protected void OnDestroy()
    {
        base.OnDestroy();
    }

    /// <summary>
    /// Expects one of the window's own toggles as sender. Any other toggle falls through every
    /// branch and changes nothing.
    /// </summary>
    public void OnToggleCheckChange(Toggle sender)
    {
        if (ReferenceEquals(sender, pushNotifiactionsAllowedToggle))
        {
            GlobalPrefs.PushNotificationsAllowed = sender.isOn;
        }
        else if (ReferenceEquals(sender, force60FPSToggle))
        {
            GlobalPrefs.Force60FPS = sender.isOn;
        }
        else if (ReferenceEquals(sender, gameInstructorMessagesToggle))
        {
            GlobalPrefs.GameInstructorMessagesEnabled = sender.isOn;
        }
        else if (ReferenceEquals(sender, actionsCardsDescriptionsToggle))
        {
            GlobalPrefs.ActionCardsDescriptionsEnabled = sender.isOn;
        }
        else if (ReferenceEquals(sender, colorblindModeToggle))
        {
            GlobalPrefs.ColorblindModeOn = colorblindModeToggle.isOn;
        }
    }

    /// <summary>
    /// Any sender refreshes the icons, even when it matches neither slider.
    /// </summary>
    public void OnSliderValueChange(Slider sender)
    {
        if (ReferenceEquals(sender, musicSlider))
        {
            GlobalPrefs.MusicVolume = sender.value;
        }
        else if (ReferenceEquals(sender, soundFxSlider))
        {
            GlobalPrefs.SoundFxVolume = sender.value;
        }
        updateSlidersIcons();
    }

    public void PlayTestFxSound()
    {
        FxSingleton.Instance.PlayFx(SoundType.IncreaseBidValue);
    }

    private void updateControls()
    {
        musicSlider.value = GlobalPrefs.MusicVolume;
        soundFxSlider.value = GlobalPrefs.SoundFxVolume;
        pushNotifiactionsAllowedToggle.isOn = GlobalPrefs.PushNotificationsAllowed;
        force60FPSToggle.isOn = GlobalPrefs.Force60FPS;
        gameInstructorMessagesToggle.isOn = GlobalPrefs.GameInstructorMessagesEnabled;
        actionsCardsDescriptionsToggle.isOn = GlobalPrefs.ActionCardsDescriptionsEnabled;
        colorblindModeToggle.isOn = GlobalPrefs.ColorblindModeOn;

        // The flag is always false, so the push-notification toggle is always hidden and the 60
        // FPS toggle is always shown.
        bool isMobileVersion = false;
        
        pushNotifiactionsAllowedToggle.gameObject.SetActive(isMobileVersion);
        force60FPSToggle.gameObject.SetActive(true);

        if (chooseLanguageButton != null)
        {
            Image chooseLangBtnImage = chooseLanguageButton.targetGraphic.GetComponent<Image>();
            // The language button's graphic shows the icon for the language stored in
            // GlobalPrefs.Language.
            chooseLangBtnImage.sprite = GlobalConsts.GetGraphicsSpriteOfLanguageIcon(GlobalPrefs.Language);
        }

        updateSlidersIcons();
    }

    private void updateSlidersIcons()
    {
        // An icon shows the "off" sprite only when its slider is exactly 0. Any value above 0
        // shows "on".
        musicSlider.targetGraphic.GetComponent<Image>().sprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName(musicSlider.value == 0f ? "slider_ic_music_off" : "slider_ic_music_on");
        soundFxSlider.targetGraphic.GetComponent<Image>().sprite = QuanovoAtlasesCollector.Instance.UIAtlas.GetSpriteByName(soundFxSlider.value == 0f ? "slider_ic_effects_off" : "slider_ic_effects_on");
    }

    public void OnManageAccountButtonClicked()
    {
        if (MultiplayerHelper.Instance.IsConnected)
        {
            switchToWindow(manageAccountSettingsWindow);
        }
        else 
        {
            // When not connected, the login window is told to open the account window after login,
            // then it is shown instead.
            multiplayerLoginWindow.TargetWindowAfterLogin = manageAccountSettingsWindow;
            switchToWindow(multiplayerLoginWindow);
        }
    }

    public void OnLanguageButtonClicked()
    {
        switchToWindow(languageSelectionWindow);
    }

    public void OnResetSettingsClicked()
    {
        // Deletes every PlayerPrefs key, not just the ones on this screen. The main menu is then
        // reloaded so everything reads the cleared values.
        PlayerPrefs.DeleteAll();
        SceneLoader.Instance.LoadMainMenu(WindowToLoad.MainMenu);
    }
}
