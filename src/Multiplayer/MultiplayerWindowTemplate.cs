/*
 * Shared base for the multiplayer menu windows. Start loads the localized failure title and
 * connection message used by the popup helpers. OnEnable subscribes to MultiplayerHelper's
 * disconnect event and sets chat visibility from the connection state. OnDisable removes that
 * subscription and closes any loading popup. Derived windows call the popup helpers after sending
 * requests.
 */
using UnityEngine;



public class MultiplayerWindowTemplate : MainMenuWindowTemplate
{
    [SerializeField]
    protected MainMenuWindowTemplate accountDetailsPanel;

    protected string OperationFailedTitle;

    protected string InternetConnectionMessage;

    // Use this for initialization
    protected void Start()
    {
        base.Start();

        // These supply the title and message of the failure popups below.
        OperationFailedTitle = Localization.Get("OperationFailedKey");
        InternetConnectionMessage = Localization.Get("CouldNotConnectKey");
    }

    protected void OnEnable()
    {
        base.OnEnable();
        MultiplayerHelper.Instance.OnUserDisconnected += OnUserDisconnected;

        mainMenuNavigator.SetChatVisible(MultiplayerHelper.Instance.IsConnected);
    }

    protected void ShowLoadingPopUpWindow()
    {
        LoadingPopUpWindow.Instance.Show();
    }

    protected void CloseLoadingPopUpWindow()
    {
        LoadingPopUpWindow.Instance.Close();
    }

    protected void ShowInternetConnectionProblemPopUp()
    {
        PopUpWindowWithMessage.Instance.Show(InternetConnectionMessage, OperationFailedTitle, null);
    }

    protected void ShowLoadingOrInternetConnectionProblemPopUp(bool loading)
    {
        if (loading)
        {
            ShowLoadingPopUpWindow();
        }
        else
        {
            ShowInternetConnectionProblemPopUp();
        }
    }

    protected void ShowOperationFailedPopUpWithServerErrorMessage(string errorMessage)
    {
        // Example: an errorMessage of "Name taken" yields the localized MessageFromServerKey text,
        // then a space, then "Name taken".
        string message = Localization.Get("MessageFromServerKey") + " " + errorMessage;
        PopUpWindowWithMessage.Instance.Show(message, OperationFailedTitle, null);
    }

    public void SwitchToAccountDetails()
    {
        switchToWindow(accountDetailsPanel);
    }

    protected virtual void OnUserDisconnected(object sender)
    {
        // Default reaction to a disconnect: report a connection problem, then return to the main
        // menu.
        ShowInternetConnectionProblemPopUp();
        backToMainMenu();
    }

    protected void OnDisable()
    {
        base.OnDisable();

        if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
        {
            MultiplayerHelper.Instance.OnUserDisconnected -= OnUserDisconnected;
        }

        // Closing here keeps a loading popup from outliving the window that opened it.
        CloseLoadingPopUpWindow();
    }

    protected void OnDestroy()
    {
        base.OnDestroy();
    }
}
