/*
 * Runs the multiplayer login screen: the user enters credentials or picks Facebook login, must
 * accept the privacy policy, and the window starts a session through SessionManager. The outcome
 * arrives later through MultiplayerHelper's OnUserLoginOperationResultRecived event, which this
 * window subscribes to only while enabled. On enable it skips login when already connected, or
 * else tries a stored autologin or a session renewal before waiting for user input. Toggle states
 * are mirrored to and from GlobalPrefs. After a successful login it moves to a one-shot target
 * window, or to the saved games window by default.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerLoginWindow : MultiplayerWindowTemplate
{
    [SerializeField]
    protected QuanovoInputField usernameInput;
    [SerializeField]
    protected QuanovoInputField passwordInput;
    [SerializeField]
    private Button resetPasswordButton;
    [SerializeField]
    protected Button signUpButton;
    [SerializeField]
    protected Button facebookLoginButton;
    [SerializeField]
    private Toggle autologinToggle;
    [SerializeField]
    private Toggle informMeAboutNewsToggle;
    [SerializeField]
    private Toggle agreeToPrivacyPolicy;
    [SerializeField]
    private MainMenuWindowTemplate passwordResetWindow;
    [SerializeField]
    private MainMenuWindowTemplate signUpWindow;
    [SerializeField]
    private MainMenuWindowTemplate savedGamesWindow;
    [SerializeField]
    private Button privacyPolicyButton;

    /// <summary>
    /// True when the running login came from stored credentials, a stored Facebook choice or a
    /// renewed session. The result handler then skips re-saving autologin data and sending the news
    /// preference.
    /// </summary>
    private bool autologinProceed = false;
    /// <summary>
    /// Records which path the last started login used. saveAutoLoginData copies it to
    /// GlobalPrefs.FacebookLogin so the next autoLogin takes the same path.
    /// </summary>
    private bool logingViaFacebook = false;

    private const string privacyPolicyUrl = "http://www.studio.example/digital/privacy-policy/";
    private const string acceptPrivacyPolicyFirstKey = "AcceptPrivacyPolicyFirst";
    /// <summary>
    /// The enabled palette is fully opaque and the disabled palette is greyer with alpha 0.5. Only
    /// setButtonInteractible reads these colors.
    /// </summary>
    private static Color enabledNormalColor = new Color(1f, 1f, 1f, 1f);
    private static Color enabledHighlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
    private static Color enabledPressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f);
    private static Color disabledNormalColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 0.5f);
    private static Color disabledHighlightedColor = new Color(190f / 255f, 190f / 255f, 190f / 255f, 0.5f);
    private static Color disabledPressedColor = new Color(145f / 255f, 145f / 255f, 145f / 255f, 0.5f);

    /// <summary>
    /// One-shot destination after login: switchToTargetWindow reads it and then clears it. Null
    /// means savedGamesWindow.
    /// </summary>
    public MainMenuWindowTemplate TargetWindowAfterLogin { get; set; }

    /// <summary>
    /// Only swaps the button's color block between the two palettes; Button.interactable is left
    /// unchanged, so clicks still arrive, and the click handlers check GlobalPrefs.PrivacyPolicy
    /// themselves. A null button is ignored.
    /// </summary>
    protected void setButtonInteractible(Button button, bool interactible)
    {
        if (button == null)
        {
            return;
        }
        ColorBlock colors = button.colors;
        colors.normalColor = interactible ? enabledNormalColor : disabledNormalColor;
        colors.highlightedColor = interactible ? enabledHighlightedColor : disabledHighlightedColor;
        colors.pressedColor = interactible ? enabledPressedColor : disabledPressedColor;
        button.colors = colors;
    }

    protected void showAcceptPrivacyPolicyFirstPopUp()
    {
        PopUpWindowWithMessage.Instance.Show(Localization.Get(acceptPrivacyPolicyFirstKey), null);
    }

    protected void Awake()
    {
        base.Awake();
        confirmationByEnterOn = false;
        // Pressing submit in the username field moves focus to the password field, and pressing
        // submit there starts the login.
        usernameInput.OnInputFieldSubmit += OnUsernameSubmited;
        passwordInput.OnInputFieldSubmit += OnPasswordSubmited;
        if (resetPasswordButton != null)
        {
            resetPasswordButton.onClick.AddListener(() => { OnResetPasswordClicked(); });
        }
        if (signUpButton != null)
        {
            signUpButton.onClick.AddListener(() => { OnSignUpClicked(); });
        }

        if (facebookLoginButton != null)
        {
            facebookLoginButton.onClick.AddListener(() => { OnLoginViaFacebookClicked(false); });
            // The listener is always added, but the button is only visible when the Facebook
            // feature is available.
            facebookLoginButton.gameObject.SetActive(FacebookHelper.FacebookHelperInstance.IsFacebookFeatureAvailable);
        }

        if(agreeToPrivacyPolicy != null)
        {
            agreeToPrivacyPolicy.onValueChanged.AddListener((bool value) => { OnPrivacyPolicyToggleStateChanged(value); });
        }

        if(privacyPolicyButton != null)
        {
            privacyPolicyButton.onClick.AddListener(() => { OnPrivacyPolicyButtonClicked(); });
        }
        
        // This runs after the listener is attached, so if the stored value differs from the
        // toggle's state, onValueChanged fires and OnPrivacyPolicyToggleStateChanged stores the
        // value and recolors the buttons.
        agreeToPrivacyPolicy.isOn = GlobalPrefs.PrivacyPolicy;
    }

    private void OnPrivacyPolicyButtonClicked()
    {
        Application.OpenURL(privacyPolicyUrl);
    }

    protected virtual void OnPrivacyPolicyToggleStateChanged(bool isOn)
    {
        // Accepting or rejecting the policy is saved as soon as the toggle changes, not when a
        // login starts.
        GlobalPrefs.PrivacyPolicy = isOn;
        setButtonInteractible(facebookLoginButton, isOn);
        setButtonInteractible(confirmButton, isOn);
    }

    protected void Start()
    {
        base.Start();
    }

    protected void OnEnable()
    {
        base.OnEnable();
        // This handler is removed again in OnDisable, so login results only reach the window while
        // it is enabled.
        MultiplayerHelper.Instance.OnUserLoginOperationResultRecived += OnUserLoginOperationResultRecived;
        // If already connected, the window skips login and leaves at once. Otherwise it tries
        // autologin, and it focuses the username field only when autologin started nothing.
        if (MultiplayerHelper.Instance.IsConnected)
        {
            switchToTargetWindow();
        }
        else
        {
            if (!autoLogin())
            {
                autofocusOnUsernameInput();
            }
        }
        updateToggles();
    }

    protected void autofocusOnUsernameInput()
    {
        StartCoroutine(autofocusOnInputField(usernameInput));
    }

    protected virtual void OnUsernameSubmited(QuanovoInputField sender)
    {
        if (!string.IsNullOrEmpty(sender.text))
        {
            passwordInput.Select();
        }
    }

    protected virtual void OnPasswordSubmited(QuanovoInputField sender)
    {
        if (!string.IsNullOrEmpty(sender.text))
        {
            // This calls OnLoginClicked directly, not OnConfirmButtonClicked.
            OnLoginClicked();
        }
    }

    /// <summary>
    /// ignoreGlobalPrefs is true only when autoLogin replays a stored Facebook login, so the
    /// privacy check is skipped in that case.
    /// </summary>
    protected virtual void OnLoginViaFacebookClicked(bool ignoreGlobalPrefs)
    {
        if(GlobalPrefs.PrivacyPolicy || ignoreGlobalPrefs)
        {
            saveTogglesSettings();
            // Clearing the flag makes a successful result save autologin data and the news
            // preference, even when autoLogin started this call.
            autologinProceed = false;
            beginLoginViaFacebookProcess();
        }
        else
        {
            showAcceptPrivacyPolicyFirstPopUp();
        }
    }

    protected void OnLoginClicked()
    {
        saveTogglesSettings();
        autologinProceed = false;
        // The success or failure of the login is handled later in
        // OnUserLoginOperationResultRecived.
        beginLoginProcess(usernameInput.text, passwordInput.text);
    }

    protected override void OnConfirmButtonClicked()
    {
        // The base confirm step and the login both run only once the policy is accepted; otherwise
        // the user sees only the pop-up.
        if (GlobalPrefs.PrivacyPolicy)
        {
            base.OnConfirmButtonClicked();
            OnLoginClicked();
        }
        else
        {
            showAcceptPrivacyPolicyFirstPopUp();
        }
    }

    public void OnSignUpClicked()
    {
        switchToWindow(signUpWindow);
    }

    protected void OnUserLoginOperationResultRecived(object sender, bool success, string errorMessage)
    {
        CloseLoadingPopUpWindow();
        if (success)
        {
            Debug.Log("UI recived: Login succes.");
            GlobalPrefs.SetUserAsLogedAtLeastOnce();
            // Only a login started by the user stores autologin data and pushes the news
            // preference to the server; stored logins and renewed sessions already have that
            // state.
            if (!autologinProceed)
            {
                saveAutoLoginData();
                MultiplayerHelper.Instance.SetInformAboutNewsForLocalUserOnServer(GlobalPrefs.InformAboutNews);
            }
            switchToTargetWindow();
        }
        else
        {
            ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
        }
    }

    protected void OnResetPasswordClicked()
    {
        switchToWindow(passwordResetWindow);
    }

    /// <summary>
    /// Copies GlobalPrefs into the toggles, which is the reverse of saveTogglesSettings. Each
    /// missing toggle is skipped.
    /// </summary>
    protected void updateToggles()
    {
        if (autologinToggle != null)
        {
            autologinToggle.isOn = GlobalPrefs.AutoLogin;
        }
        if (informMeAboutNewsToggle != null)
        {
            informMeAboutNewsToggle.isOn = GlobalPrefs.InformAboutNews;
        }
        if (agreeToPrivacyPolicy != null)
        {
            agreeToPrivacyPolicy.isOn = GlobalPrefs.PrivacyPolicy;
        }
    }

    protected void saveTogglesSettings()
    {
        if (autologinToggle != null)
        {
            GlobalPrefs.AutoLogin = autologinToggle.isOn;
        }
        if (informMeAboutNewsToggle != null)
        {
            GlobalPrefs.InformAboutNews = informMeAboutNewsToggle.isOn;
        }
        if (agreeToPrivacyPolicy != null)
        {
            GlobalPrefs.PrivacyPolicy = agreeToPrivacyPolicy.isOn;
        }
    }

    protected void switchToTargetWindow()
    {
        MainMenuWindowTemplate targetWindowAfterLogin = TargetWindowAfterLogin;
        // ReferenceEquals tests for a real null reference instead of Unity's overloaded equality,
        // so a window that is assigned but destroyed still counts as set.
        if (ReferenceEquals(TargetWindowAfterLogin, null))
        {
            targetWindowAfterLogin = savedGamesWindow;
        }
        // Cleared before switching, so the next login falls back to savedGamesWindow unless a
        // caller sets the target again.
        TargetWindowAfterLogin = null;
        switchToWindow(targetWindowAfterLogin);
        // Hands this window's previous window to the target, so going back from the target leads
        // where going back from this window would.
        targetWindowAfterLogin.SetPreviousWindow(previousWindow);
    }

    /// <summary>
    /// Example: with autologin on, the typed username and password are stored; with it off, both
    /// are reset to empty strings, so autoLogin will not use them.
    /// </summary>
    private void saveAutoLoginData()
    {
        if (autologinToggle != null)
        {
            GlobalPrefs.AutoLogin = autologinToggle.isOn;
        }
        GlobalPrefs.FacebookLogin = logingViaFacebook;
        if (GlobalPrefs.AutoLogin)
        {
            GlobalPrefs.UsernameForAutologin = usernameInput.text;
            GlobalPrefs.PasswordForAutologin = passwordInput.text;
        }
        else
        {
            GlobalPrefs.UsernameForAutologin = string.Empty;
            GlobalPrefs.PasswordForAutologin = string.Empty;
        }
    }

    /// <summary>
    /// Returns true when some login or renewal was started. Example: with AutoLogin on,
    /// FacebookLogin off, a stored username and an empty password, result becomes false, so
    /// SessionManager.RenewSession is tried. A stored Facebook login returns true whatever the
    /// Facebook start reports.
    /// </summary>
    private bool autoLogin()
    {
        string username = GlobalPrefs.UsernameForAutologin;
        string password = GlobalPrefs.PasswordForAutologin;
        bool loginViaFacebook = GlobalPrefs.FacebookLogin;
        bool result = GlobalPrefs.AutoLogin;
        if (result)
        {
            if (loginViaFacebook)
            {
                OnLoginViaFacebookClicked(true);
            }
            else
            {
                result = !string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(password);
                if (result)
                {
                    autologinProceed = true;
                    beginLoginProcess(username, password);
                }
            }
        }
        if (!result)
        {
            result = SessionManager.Instance.RenewSession();
            if (result)
            {
                autologinProceed = true;
                // autologinProceed is true here, so the popup shows the loading state rather than
                // the connection-problem state.
                ShowLoadingOrInternetConnectionProblemPopUp(autologinProceed);
            }
        }
        return result;
    }

    private void beginLoginProcess(string username, string password)
    {
        bool result = SessionManager.Instance.StartSession(username, password);
        logingViaFacebook = false;
        // logingViaFacebook is cleared even if StartSession fails; the popup shows loading on
        // success or a connection problem on failure.
        ShowLoadingOrInternetConnectionProblemPopUp(result);
    }

    protected void beginLoginViaFacebookProcess()
    {
        // A Facebook session starts with null credentials and the extra flag. The Facebook flag is
        // set only when the start succeeds.
        bool result = SessionManager.Instance.StartSession(null, null, true);
        if (result)
        {
            logingViaFacebook = true;
            ShowLoadingPopUpWindow();
        }
        else
        {
            string errorMessage = string.Format("{0} {1}", Localization.Get("CouldNotConnectToFacebookKey"),
                                                Localization.Get("CouldNotConnectPart2Key"));
            PopUpWindowWithMessage.Instance.Show(errorMessage, OperationFailedTitle);
        }
    }

    protected void OnDisable()
    {
        base.OnDisable();
        // Instance is used only while the helper is still active, for example not after it has
        // been torn down.
        if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            MultiplayerHelper.Instance.OnUserLoginOperationResultRecived -= OnUserLoginOperationResultRecived;
        }
    }
}
