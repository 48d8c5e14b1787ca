using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps the multiplayer session: logs in through MultiplayerHelper (PlayFab login, Photon token, connection to the lobby)
/// and, after the connection was lost, logs in again with the same credentials and, if asked, rejoins the last room.
/// </summary>
public class SessionManager : MonoBehaviour
{
    private const float renewTimeout = 30f;

    private static SessionManager sessionManagerInstance = null;

    public delegate void OnRenewSessionnResultHandler(object sender, bool success, string errorMessage);
    public event OnRenewSessionnResultHandler OnRenewSessionnResult;

    // credentials of the session, known to work once sessionStarted is true
    private string username = null;
    private string password = null;
    private bool viaFacebook = false;
    private bool sessionStarted = false;

    // room the local player is in (kept when the connection is lost, cleared when the room is left)
    private string lastRoomName = null;

    private IEnumerator renewingRoutine = null;
    private bool rejoinRequested = false;
    private bool loginResultRecived = false;
    private bool loginSucceeded = false;
    private bool joinResultRecived = false;
    private bool joinSucceeded = false;
    private string lastErrorMessage = string.Empty;

    public static SessionManager Instance
    {
        get
        {
            if (sessionManagerInstance == null)
            {
                GameObject go = new GameObject();
                go.name = "SessionManager";

                sessionManagerInstance = go.AddComponent<SessionManager>();
            }

            return sessionManagerInstance;
        }
    }

    public static bool IsInstanceActive
    {
        get
        {
            return sessionManagerInstance != null;
        }
    }

    public bool IsSessionRenewing { get; private set; }

    void Awake()
    {
        if (sessionManagerInstance == null || sessionManagerInstance == this)
        {
            sessionManagerInstance = this;

            MultiplayerHelper.Instance.OnUserLoginOperationResultRecived += OnUserLoginOperationResultRecived;
            MultiplayerHelper.Instance.OnJoined += OnJoined;
            MultiplayerHelper.Instance.OnLeaved += OnLeaved;
            MultiplayerHelper.Instance.OnCreateOrJoinToRoomFailed += OnCreateOrJoinToRoomFailed;

            DontDestroyOnLoad(this.gameObject);
        }
        else if (sessionManagerInstance != this)
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (this == sessionManagerInstance)
        {
            sessionManagerInstance = null;

            if (MultiplayerHelper.IsMultiplayerHelperInstanceActive)
            {
                MultiplayerHelper.Instance.OnUserLoginOperationResultRecived -= OnUserLoginOperationResultRecived;
                MultiplayerHelper.Instance.OnJoined -= OnJoined;
                MultiplayerHelper.Instance.OnLeaved -= OnLeaved;
                MultiplayerHelper.Instance.OnCreateOrJoinToRoomFailed -= OnCreateOrJoinToRoomFailed;
            }
        }
    }

    /// <summary>
    /// Logs in with username and password, or via Facebook. The result comes with MultiplayerHelper.OnUserLoginOperationResultRecived.
    /// </summary>
    public bool StartSession(string username, string password, bool viaFacebook = false)
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            return false;
        }

        this.username = username;
        this.password = password;
        this.viaFacebook = viaFacebook;
        sessionStarted = false;
        lastRoomName = null;

        return login();
    }

    /// <summary>
    /// Logs in again with the credentials of the session (and rejoins the last room if asked).
    /// Returns whether the renewal goes on; its result comes with OnRenewSessionnResult.
    /// </summary>
    public bool RenewSession(bool rejoinRoom = false)
    {
        rejoinRequested = rejoinRequested || rejoinRoom;

        if (IsSessionRenewing)
        {
            return true;
        }
        if (!sessionStarted || Application.internetReachability == NetworkReachability.NotReachable)
        {
            rejoinRequested = false;
            return false;
        }

        IsSessionRenewing = true;
        renewingRoutine = renewSession();
        StartCoroutine(renewingRoutine);
        return true;
    }

    public void ResetSessionData()
    {
        if (renewingRoutine != null)
        {
            StopCoroutine(renewingRoutine);
            renewingRoutine = null;
        }

        username = null;
        password = null;
        viaFacebook = false;
        sessionStarted = false;
        lastRoomName = null;
        rejoinRequested = false;
        IsSessionRenewing = false;
    }

    private bool login()
    {
        loginResultRecived = false;

        if (viaFacebook)
        {
            return MultiplayerHelper.Instance.LoginViaFacebook();
        }
        return MultiplayerHelper.Instance.LoginToMultiplayer(username, password);
    }

    private IEnumerator renewSession()
    {
        MultiplayerHelper multiplayerHelper = MultiplayerHelper.Instance;
        float elapsedTime = 0f;

        // the lost connection reports itself before the client is disconnected: let it close first
        yield return null;

        if (!multiplayerHelper.IsConnected)
        {
            if (!login())
            {
                finishRenewal(false, Localization.Get("CouldNotConnectKey"));
                yield break;
            }
            while (!loginResultRecived && elapsedTime < renewTimeout)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            if (!loginSucceeded || !loginResultRecived)
            {
                finishRenewal(false, loginResultRecived ? lastErrorMessage : Localization.Get("CouldNotConnectKey"));
                yield break;
            }
        }

        // lobby joined and the saved games known (JoinToRoom needs them)
        while (multiplayerHelper.IsConnected && !multiplayerHelper.IsLocalClientAbleToJoinRoom && !multiplayerHelper.IsConnectedAndInRoom && elapsedTime < renewTimeout)
        {
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        if (!multiplayerHelper.IsLocalClientAbleToJoinRoom && !multiplayerHelper.IsConnectedAndInRoom)
        {
            finishRenewal(false, Localization.Get("CouldNotConnectKey"));
            yield break;
        }

        if (rejoinRequested && !string.IsNullOrEmpty(lastRoomName) && !multiplayerHelper.IsConnectedAndInRoom)
        {
            joinResultRecived = false;
            if (!multiplayerHelper.JoinToRoom(lastRoomName))
            {
                finishRenewal(false, Localization.Get("CouldNotConnectKey"));
                yield break;
            }
            while (!joinResultRecived && multiplayerHelper.IsConnected && elapsedTime < renewTimeout)
            {
                elapsedTime += Time.deltaTime;
                yield return null;
            }
            if (!joinResultRecived || !joinSucceeded)
            {
                finishRenewal(false, joinResultRecived ? lastErrorMessage : Localization.Get("CouldNotConnectKey"));
                yield break;
            }
        }

        finishRenewal(true, string.Empty);
    }

    private void finishRenewal(bool success, string errorMessage)
    {
        IsSessionRenewing = false;
        rejoinRequested = false;
        renewingRoutine = null;

        if (OnRenewSessionnResult != null)
        {
            OnRenewSessionnResult(this, success, errorMessage);
        }
    }

    private void OnUserLoginOperationResultRecived(object sender, bool success, string errorMessage)
    {
        if (success && (viaFacebook || !string.IsNullOrEmpty(username)))
        {
            sessionStarted = true;
        }
        loginSucceeded = success;
        lastErrorMessage = errorMessage;
        loginResultRecived = true;
    }

    private void OnJoined(object sender, string roomID, int playerInRoomCount)
    {
        lastRoomName = roomID;
        joinSucceeded = true;
        joinResultRecived = true;
    }

    private void OnLeaved()
    {
        lastRoomName = null;
    }

    private void OnCreateOrJoinToRoomFailed(object sender, string errorMessage)
    {
        joinSucceeded = false;
        lastErrorMessage = errorMessage;
        joinResultRecived = true;
    }
}
