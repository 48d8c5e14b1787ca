/*
 * Sends a feedback report: the Send button passes the description text and the toggle's state to a
 * LogsSender on the same GameObject, with a loading popup shown until LogsSender raises its
 * completion event. The handler closes the popup and shows a localized result message; on success
 * it clears the description, on failure it logs the server response.
 */
using UnityEngine;
using UnityEngine.UI;

public class FeedbackWindow : MonoBehaviour
{
    [SerializeField] private InputField descriptionInputField;

    [SerializeField] private Toggle sendLastSavedGameToggle;

    [SerializeField] private Button sendButton;

    private LogsSender logSender;


    protected void Awake()
    {
        if(sendLastSavedGameToggle != null)
        {
            // The toggle is switched on every time this component awakes.
            sendLastSavedGameToggle.isOn = true;
        }

        if(sendButton != null)
        {
            sendButton.onClick.AddListener(() =>
            {
                OnSendButtonClicked();
            });
        }

        logSender = GetComponent<LogsSender>();

        if(logSender != null)
        {
            logSender.OnLogSendOperationEnd += OnLogSendOperationEnd;
        }
    }

    private void OnSendButtonClicked()
    {
        // If the sender or either input is missing, the click does nothing and no loading popup is
        // shown.
        if(logSender != null && descriptionInputField != null && sendLastSavedGameToggle != null)
        {
            LoadingPopUpWindow.Instance.Show();

            logSender.SendLogToServer(descriptionInputField.text, sendLastSavedGameToggle.isOn);
        }

    }

    private void OnLogSendOperationEnd(LogsSender sender, bool success, string serverResponseMessage)
    {
        LoadingPopUpWindow.Instance.Close();

        if(success == true)
        {
            PopUpWindowWithMessage.Instance.Show(Localization.Get("FeedbackReceivedMsgTxt"), Localization.Get("FeedbackReceivedTxt"), null);
            descriptionInputField.text = string.Empty;

        }
        else
        {
            PopUpWindowWithMessage.Instance.Show(Localization.Get("FailInternetConnectionTitleTxt"), Localization.Get("OperationFailedKey"), null);
            Debug.LogError("Send Feedback error. Server Response Message: " + serverResponseMessage);
        }
    }
}
