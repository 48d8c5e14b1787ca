/*
 * Runs the account screen. On enable it fills the username, email and display name from
 * PlayFabIntegration and MultiplayerHelper. It then shows either read-only labels or setup inputs,
 * depending on whether both email and username exist, and subscribes to two MultiplayerHelper
 * result events. Buttons and toggles send requests through MultiplayerHelper and show a loading or
 * connection-problem popup based on the returned flag. The subscribed handlers later close the
 * popup and report errors, and OnDisable removes them.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplayerUserAccountWindow : MultiplayerWindowTemplate
{
    [SerializeField]
    GameObject usernameGameObject;

    [SerializeField]
    GameObject emailGameObject;

    [SerializeField]
    Text usernameLabel;

    [SerializeField]
    Text emailLabel;

    [SerializeField]
    QuanovoInputField usernameInput;

    [SerializeField]
    QuanovoInputField emailInput;

    [SerializeField]
    QuanovoInputField displayNameInput;

    [SerializeField]
    GameObject togglesContainerGameObject;

    [SerializeField]
    Toggle emailNotificationToggle;

    [SerializeField]
    Toggle pushNotificationToggle;

    [SerializeField]
    Button confirmChangeDisplayNameButton;

    [SerializeField]
    Button resetPasswordButton;

    [SerializeField]
    Button setupAccountButton;

    [SerializeField]
    Button signOutButton;

    [SerializeField]
    MainMenuWindowTemplate multiplayerLoginPanel;

    [SerializeField]
    MainMenuWindowTemplate multiplayerSetupAccountPanel;

    /// <summary>
    /// Listeners are added here rather than in OnEnable, so reopening the window does not attach
    /// them twice.
    /// </summary>
    private void Start()
    {
        base.Start();

        confirmChangeDisplayNameButton.onClick.AddListener(() => OnConfirmChangeDisplayNameButtonClicked());
        emailNotificationToggle.onValueChanged.AddListener((bool isOn) => OnEmailNotificationCheckBoxClicked());
        pushNotificationToggle.onValueChanged.AddListener((bool isOn) => OnPushNotificationCheckBoxClicked());
        setupAccountButton.onClick.AddListener(() => OnSetupAccountButtonClicked());
        resetPasswordButton.onClick.AddListener(() => OnResetPasswordButtonClicked());
        signOutButton.onClick.AddListener(() => OnSignOutButtonClicked());
    }

    protected void OnEnable()
    {
        base.OnEnable();

        usernameLabel.text = PlayFabIntegration.PlayFabIntegrationInstance.Username;
        emailLabel.text = PlayFabIntegration.PlayFabIntegrationInstance.Email;
        updateDisplayNameInputValue();

        // Both fields must be non-empty. Example: with Email set but Username empty this is false,
        // so the labels and the reset-password button hide and the input fields plus the
        // setup-account button show.
        bool emailAndUsernameOk = !string.IsNullOrEmpty(PlayFabIntegration.PlayFabIntegrationInstance.Email) && !string.IsNullOrEmpty(PlayFabIntegration.PlayFabIntegrationInstance.Username) ;
        usernameGameObject.SetActive(emailAndUsernameOk);
        emailGameObject.SetActive(emailAndUsernameOk);
        usernameInput.gameObject.SetActive(!emailAndUsernameOk);
        emailInput.gameObject.SetActive(!emailAndUsernameOk);
        resetPasswordButton.gameObject.SetActive(emailAndUsernameOk);
        setupAccountButton.gameObject.SetActive(!emailAndUsernameOk);

        // Shown when either PlayFabIntegration or FacebookHelper has an email, but its checked
        // state comes only from the PlayFabIntegration setting.
        emailNotificationToggle.gameObject.SetActive(!string.IsNullOrEmpty(PlayFabIntegration.PlayFabIntegrationInstance.Email) || !string.IsNullOrEmpty(FacebookHelper.FacebookHelperInstance.Email));
        emailNotificationToggle.isOn = PlayFabIntegration.PlayFabIntegrationInstance.EmailNotifications;

        pushNotificationToggle.gameObject.SetActive(PlayFabIntegration.PlayFabIntegrationInstance.PlayFabPushNotifications.IsRegisteredForPushNotifications);
        pushNotificationToggle.isOn = PlayFabIntegration.PlayFabIntegrationInstance.PushNotifications;

        // Hidden only when neither toggle is active.
        togglesContainerGameObject.SetActive(emailNotificationToggle.gameObject.activeSelf || pushNotificationToggle.gameObject.activeSelf);

        MultiplayerHelper.Instance.OnChangeDisplayName += OnChangeDisplayName;
        MultiplayerHelper.Instance.OnSendAccountRecoveryEmailResultRecived += OnSendAccountRecoveryEmailResultRecived;
    }

    protected void OnConfirmChangeDisplayNameButtonClicked()
    {
        MultiplayerHelper.Instance.SendChangeDisplayNameRequest(displayNameInput.text);
    }

    protected void OnEmailNotificationCheckBoxClicked()
    {
        // A false return is treated as a connection problem. The popup reports it, and the toggle
        // reverts to the stored setting through SetIsOnWithoutNotify, which does not fire
        // onValueChanged and so sends no second request.
        bool requestInProgress = MultiplayerHelper.Instance.SendSetEmailNotificationsRequest(emailNotificationToggle.isOn);
        if (requestInProgress)
        {
        }
        else
        {
            ShowLoadingOrInternetConnectionProblemPopUp(requestInProgress);
            emailNotificationToggle.SetIsOnWithoutNotify(PlayFabIntegration.PlayFabIntegrationInstance.EmailNotifications);
        }
    }

    protected void OnPushNotificationCheckBoxClicked()
    {
        // Same handling as the email toggle, reverting to PlayFabIntegration's PushNotifications
        // value.
        bool requestInProgress = MultiplayerHelper.Instance.SendSetPushNotificationsRequest(pushNotificationToggle.isOn);

        if (requestInProgress)
        {
        }
        else
        {
            ShowLoadingOrInternetConnectionProblemPopUp(requestInProgress);
            pushNotificationToggle.SetIsOnWithoutNotify(PlayFabIntegration.PlayFabIntegrationInstance.PushNotifications);
        }
    }

    protected void OnResetPasswordButtonClicked()
    {
        // If the request starts, the loading popup stays up until
        // OnSendAccountRecoveryEmailResultRecived closes it.
        bool requestInProgress = MultiplayerHelper.Instance.SendAccountRecoveryEmail(PlayFabIntegration.PlayFabIntegrationInstance.Email);
        ShowLoadingOrInternetConnectionProblemPopUp(requestInProgress);
    }

    protected void OnSignOutButtonClicked()
    {
        // Auto-login is cleared first. Whatever SignOut returns, the window passes itself to
        // OnUserDisconnected, which resets the session and leaves the screen.
        GlobalPrefs.AutoLogin = false;

        if (MultiplayerHelper.Instance.SignOut())
        {
            OnUserDisconnected(this);
        }
        else
        {
            OnUserDisconnected(this);
        }
    }

    protected void OnSetupAccountButtonClicked()
    {
        switchToWindow(multiplayerSetupAccountPanel);
    }

    private void OnChangeDisplayName(object sender, bool success, string errorMessage)
    {
        if (!success)
        {
            ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
        }

        // Runs on success and on failure alike, so after the request the field shows whatever name
        // MultiplayerHelper holds.
        updateDisplayNameInputValue();
    }

    private void OnSendAccountRecoveryEmailResultRecived(object sender, bool success, string errorMessage)
    {
        // Closes the loading popup opened by OnResetPasswordButtonClicked before the result is
        // shown.
        CloseLoadingPopUpWindow();

        if (success)
        {
            string title = Localization.Get("RecoveryEmailSentTitleKey");
            string message = Localization.Get("RecoveryEmailSentMessageKey");
            PopUpWindowWithMessage.Instance.Show(message, title, null);
        }
        else
        {
            ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
        }
    }


    private void updateDisplayNameInputValue()
    {
        displayNameInput.text = MultiplayerHelper.Instance.DisplayName;
    }

    protected void OnUserDisconnected(object sender)
    {
        // With this window as sender, as from sign-out, session data is reset and the main menu
        // opens without the connection-problem popup. Any other sender gets the base handling.
        if (sender == this)
        {
            SessionManager.Instance.ResetSessionData();
            backToMainMenu();
        }
        else
        {
            base.OnUserDisconnected(sender);
        }
    }

    protected void OnDisable()
    {
        base.OnDisable();

        // Unsubscribing is skipped when IsMultiplayerHelperInstanceActive is false.
        if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            MultiplayerHelper.Instance.OnChangeDisplayName -= OnChangeDisplayName;
            MultiplayerHelper.Instance.OnSendAccountRecoveryEmailResultRecived -= OnSendAccountRecoveryEmailResultRecived;
        }
    }
}
