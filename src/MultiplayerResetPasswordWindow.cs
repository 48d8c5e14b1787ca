/*
 * Lets a user ask for an account recovery email. The address in emailInput is sent through
 * MultiplayerHelper on a confirm click or a field submit. The result event then closes the loading
 * pop-up and shows either a success message or the server's error.
 */
using UnityEngine;


public class MultiplayerResetPasswordWindow : MultiplayerWindowTemplate
{
    // object references
    [SerializeField]
    private QuanovoInputField emailInput = null;

    protected new void Awake()
    {
        base.Awake();

        confirmationByEnterOn = false;
    }

    protected new void Start()
    {
        base.Start();

        // Subscribed once in Start rather than per enable, so submit stays wired across enable and
        // disable cycles.
        emailInput.OnInputFieldSubmit += OnEmailSubmited;
    }

    protected new void OnEnable()
    {
        base.OnEnable();

        // Removed in OnDisable, but only while the helper instance is still active.
        MultiplayerHelper.Instance.OnSendAccountRecoveryEmailResultRecived += OnSendAccountRecoveryEmailResultRecived;

        StartCoroutine(autofocusOnInputField(emailInput));
    }

    protected new void OnDisable()
    {
        base.OnDisable();

        if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            MultiplayerHelper.Instance.OnSendAccountRecoveryEmailResultRecived -= OnSendAccountRecoveryEmailResultRecived;
        }
    }

    protected new void OnDestroy()
    {
        base.OnDestroy();
    }

    // event handlers:
    protected void OnEmailSubmited(QuanovoInputField sender)
    {
        OnConfirmButtonClicked();
    }

    protected override void OnConfirmButtonClicked()
    {
        // The email is sent as typed; the returned flag is passed to
        // ShowLoadingOrInternetConnectionProblemPopUp.
        bool waitingForRequest = MultiplayerHelper.Instance.SendAccountRecoveryEmail(emailInput.text);
        ShowLoadingOrInternetConnectionProblemPopUp(waitingForRequest);
    }

    // clousures and completions:
    private void OnSendAccountRecoveryEmailResultRecived(object sender, bool success, string errorMessage)
    {
        // The loading pop-up is closed before either outcome is shown.
        CloseLoadingPopUpWindow();

        if (success)
        {
            string messageTitle = Localization.Get("RecoveryEmailSentTitleKey");
            string messageContent = Localization.Get("RecoveryEmailSentMessageKey");
            PopUpWindowWithMessage.Instance.Show(messageContent, messageTitle);
        }
        else
        {
            ShowOperationFailedPopUpWithServerErrorMessage(errorMessage);
        }
    }
}
