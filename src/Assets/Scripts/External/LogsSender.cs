/*
 * Sends a feedback report to a fixed web endpoint as a form post, and reports the server's answer
 * through OnLogSendOperationEnd when the request finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LogsSender : MonoBehaviour {

    public delegate void OnLogSendOperationEndHandler(LogsSender sender, bool success, string serverResponseMessage);
    public event OnLogSendOperationEndHandler OnLogSendOperationEnd;

    /// <summary>
    /// Returns true once the request has started, which needs a reachable network, not when it
    /// succeeds. With sendLastSave the autosave is attached as text. Otherwise the log field is
    /// empty.
    /// </summary>
    public bool SendLogToServer(string userMessage, bool sendLastSave)
    {
        bool result = false;
        string platform = "GooglePlay";

        string logMessage = string.Format("Platfrom: {0}, Device Model: {1} Message: {2}", platform, SystemInfo.deviceModel, userMessage);
        string logFile = string.Empty;
        if (sendLastSave)
        {
            logFile = GameDataManager.SaveGameToFormatedString(GameDataManager.GetAutosaveGameData(false, GlobalPrefs.LastGameWasOnline));
        }

        string url = "http://feedback.example/feedback/ci/index.php/report/send";
        WWWForm form = new WWWForm();
        form.AddField("desc", logMessage);
        form.AddField("log", logFile);
        form.AddField("game", "eight_minute_empire");

        if(Application.internetReachability != NetworkReachability.NotReachable)
        {
            WWW www = new WWW(url, form);
            StartCoroutine(WaitForRequest(www));
            result = true;
        }

        return result;
    }

    /// <summary>
    /// Waits for the request to finish, then passes on the response text on success or the error
    /// text on failure. The request is disposed even when nobody listens.
    /// </summary>
    IEnumerator WaitForRequest(WWW www)
    {
        yield return www;
        if (OnLogSendOperationEnd != null)
        {
            bool success = string.IsNullOrEmpty(www.error);
            OnLogSendOperationEnd.Invoke(this, success, (success) ? www.text : www.error);
        }
        www.Dispose();
    }
}
