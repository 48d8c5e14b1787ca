using PlayFab;
using PlayFab.ClientModels;
using PlayFab.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Represents the PlayFab Framework from Microsoft.
/// Used for User account managment, leader boards and cloud database
/// </summary>
public class PlayFabIntegration : MonoBehaviour
{
    #region Constants

    private const string playfabTitleId = "YOUR_PLAYFAB_TITLE_ID";

    private const string emailKey = "Email";
    private const string languageKey = "Language";
    private const string InitializedKey = "Initialized";
    private const string emailNotificationsKey = "EmailNotification";
    private const string pushNotificationsKey = "PushNotification";

    private const string userIDPrefsKey = "userPlayfabID";

    #endregion Constants
    #region Properties

    private string playfabId = string.Empty;
    /// <summary>
    /// Returns the Playfab User Id
    /// </summary>
    public string PlayfabId
    {
        get { return playfabId; }
        private set
        {
            playfabId = value;
            // Every assignment of PlayfabId also derives the shared group id. For example, id
            // "ABC123" gives "ABC123_ActiveGames". PlayfabId must therefore be set before
            // createActiveGamesServerDataGroup runs.
            activeGamesDataKey = playfabId + "_ActiveGames";
        }
    }

    /// <summary>
    /// Returns true if the player is logged in, false otherwise
    /// </summary>
    public bool IsLoggedIn
    {
        // Depends only on the id, which login success sets and SignOut clears.
        get { return !string.IsNullOrEmpty(PlayfabId); }
    }

    private string displayName = "Player";
    /// <summary>
    /// The Display Name for the active user
    /// </summary>
    public string DisplayName
    {
        get { return displayName; }
        private set { displayName = value; }
    }
    private string username = string.Empty;
    /// <summary>
    /// The username for the active user
    /// </summary>
    public string Username
    {
        get { return username;  }
        private set { username = value; }
    }

    private string email = string.Empty;
    /// <summary>
    /// The email for the active user
    /// </summary>
    public string Email
    {
        get { return email; }
        private set { email = value; }
    }

    /// <summary>
    /// Returns true if email notifications are turned on, false otherwise
    /// </summary>
    public bool EmailNotifications { get; private set; }
    /// <summary>
    /// Returns true if push notifications are turned on, false otherwise
    /// </summary>
    public bool PushNotifications { get; private set; }

    /// <summary>
    /// Return the PlayFabPushNotifications to handle push notifications settings
    /// </summary>
    public PlayFabPushNotifications PlayFabPushNotifications { get; private set; }

    private static PlayFabIntegration playFabIntegrationInstance = null;
    /// <summary>
    /// Returns the instance of this class
    /// </summary>
    public static PlayFabIntegration PlayFabIntegrationInstance
    {
        get
        {
            if (playFabIntegrationInstance == null)
            {
                // Created on demand and kept across scenes by Awake. This is the only place
                // PlayFabPushNotifications is assigned, and SignOut and the push coroutine use it.
                GameObject playfabGameObject = new GameObject();
                playfabGameObject.name = "PlayFab";
                playFabIntegrationInstance = playfabGameObject.AddComponent<PlayFabIntegration>();
                playFabIntegrationInstance.PlayFabPushNotifications = playfabGameObject.AddComponent<PlayFabPushNotifications>();
            }
            return playFabIntegrationInstance;
        }
    }

    private List<StatisticValue> userStats = new List<StatisticValue>();
    /// <summary>
    /// Returns the statistics list of the active user
    /// </summary>
    public List<StatisticValue> UserStatistics
    {
        get { return userStats; }
    }

    #endregion Properties
    #region Fields

    private string activeGamesDataKey = string.Empty;


    #endregion Fields
    #region Delegates & Events

    public delegate void OnChangeDisplayNameResultRecivedHandler(object sender, bool success, string errorMessage);
    public event OnChangeDisplayNameResultRecivedHandler OnChangeDisplayNameResultRecived;

    public delegate void OnUserStatisticsRecivedHandler(object sender, List<StatisticValue> recivedUserStatistics);
    public event OnUserStatisticsRecivedHandler OnUserStatisticsRecived;

    public delegate void OnPhotonAuthenticationTokenRecivedHandler(object sender, string displayName, string userId, string authenticationToken);
    public event OnPhotonAuthenticationTokenRecivedHandler OnPhotonAuthenticationTokenRecived;

    public delegate void OnPhotonChatAuthenticationTokenRecivedHandler(object sender, string userId, string authenticationToken);
    public event OnPhotonChatAuthenticationTokenRecivedHandler OnPhotonChatAuthenticationTokenRecived;

    public delegate void OnPlayFabLoginProcessFailedHandler(object sender, string errorMessage);
    public event OnPlayFabLoginProcessFailedHandler OnPlayFabLoginProcessFailed;

    public delegate void OnPlayFabChatLoginProcessFailedHandler(object sender, string errorMessage);
    public event OnPlayFabChatLoginProcessFailedHandler OnPlayFabChatLoginProcessFailed;

    public delegate void OnPlayFabSendAccountRecoveryEmailResultRecivedHandler(object sender, bool success, string errorMessage);
    public event OnPlayFabSendAccountRecoveryEmailResultRecivedHandler OnPlayFabSendAccountRecoveryEmailResultRecived;

    public delegate void OnPlayFabRegisterAccountFailedHandler(object sender, string errorMessage);
    public event OnPlayFabRegisterAccountFailedHandler OnPlayFabRegisterAccountFailed;

    public delegate void OnPlayFabSetUserDataFailedHandler(object sender, string errorMessage);
    public event OnPlayFabSetUserDataFailedHandler OnPlayFabSetUserDataFailed;

    public delegate void OnPlayFabSetupAccountDetailsResultRecivedHandler(object sender, bool succes, string errorMessage);
    public event OnPlayFabSetupAccountDetailsResultRecivedHandler OnPlayFabSetupAccountDetailsResultRecived;

    #endregion Delegates & Events

    #region MonoBehaviour methods

    private void Awake()
    {
        // A component added through PlayFabIntegrationInstance runs Awake during AddComponent, so
        // it finds the field null and claims it here.
        if (playFabIntegrationInstance == null || playFabIntegrationInstance == this)
        {
            playFabIntegrationInstance = this;
            // Playfab uses a Game Settings object for some configuration settings, set it once during startup to avoid conflicts, it may be different for your title. 
            PlayFabSettings.TitleId = playfabTitleId;
            DontDestroyOnLoad(gameObject);
        }
        else if (playFabIntegrationInstance != this)
        {
            // A second instance removes its whole GameObject, along with any other components on
            // it.
            Destroy(gameObject);
        }
    }

    #endregion MonoBehaviour methods

    #region Public Methods

    /// <summary>
    /// Uses CustomId to signIn to PlayFab
    /// </summary>
    public void LoginToPlayFab()
    {
        Debug.Log("Using demo id");
        // Every call uses the same custom ID, which is created on first use, so all callers share
        // one account.
        var request = new LoginWithCustomIDRequest { CustomId = "a", CreateAccount = true, TitleId = playfabTitleId,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams { GetUserAccountInfo = true, GetUserData = true, GetPlayerStatistics = true } };
        PlayFabClientAPI.LoginWithCustomID(request, OnLoginSuccess, OnPlayFabLoginError);
    }

    /// <summary>
    /// Uses Username and Password to login to PlayFab
    /// </summary>
    /// <param name="username">Username or email address</param>
    /// <param name="password">Password</param>
    public void LoginToPlayFab(string username, string password)
    {

        var request = new LoginWithPlayFabRequest
        {
            Username = username,
            Password = password,
            TitleId = playfabTitleId,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams { GetUserAccountInfo = true, GetUserData = true, GetPlayerStatistics = true }
        };

        PlayFabClientAPI.LoginWithPlayFab(request, OnLoginSuccess, OnPlayFabLoginError);
    }

    /// <summary>
    /// Uses Faceboook Access Token to login to PlayFab
    /// </summary>
    /// <param name="accesToken">Faceboook Access Token</param>
    public void LoginViaFacebook(string accesToken)
    {
        var request = new LoginWithFacebookRequest
        {
            AccessToken = accesToken,
            CreateAccount = true,
            TitleId = playfabTitleId,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams { GetUserAccountInfo = true, GetUserData = true, GetPlayerStatistics = true },
        };
        PlayFabClientAPI.LoginWithFacebook(request, OnLoginSuccess, OnPlayFabLoginError);
    }

    /// <summary>
    /// Register a PlayFab player account with Email Address and password
    /// </summary>
    /// <param name="email">Email Address</param>
    /// <param name="password">Password</param>
    public void RegisterEmailPlayFabAccount(string username, string email, string password, string displayName)
    {
        var request = new RegisterPlayFabUserRequest
        {
            Username = username,
            Email = email,
            Password = password,
            DisplayName = displayName,
            TitleId = playfabTitleId
        };
        // Set locally before the request is sent, so the name stays even when registration fails.
        DisplayName = displayName;
        PlayFabClientAPI.RegisterPlayFabUser(request, OnRegisterEmailAccountSuccess, OnRegisterEmailAccountError);
    }

    /// <summary>
    /// Adds a username and password to a PlayFab account.
    /// This will enable the player to directly login with the username and password, as well as 
    /// establish a known recovery email address pathway for the player. 
    /// This API will error if the username or email are already in use, or if the Client 
    /// has not yet been authenticated.
    /// </summary>
    /// <param name="username">New username to Set</param>
    /// <param name="email">Email</param>
    /// <param name="password">Password</param>
    public void SetupAccountDetails(string username, string email, string password)
    {
        var request = new AddUsernamePasswordRequest
        {
            Username = username,
            Email = email,
            Password = password
        };
        PlayFabClientAPI.AddUsernamePassword(request, OnSetupAccountDetailsSuccess, OnSetupAccountDetailsError );
    }

    /// <summary>
    /// Forces an email to be sent to the registered email address for the user's account, with a link allowing the user to change the password. 
    /// </summary>
    /// <param name="email">Email</param>
    public void SendAccountRecoveryEmail(string email)
    {
        var request = new SendAccountRecoveryEmailRequest
        {
            Email = email,
            TitleId = playfabTitleId
        };
        PlayFabClientAPI.SendAccountRecoveryEmail(request, OnSendAccountRecoveryEmailSuccess, OnSendAccountRecoveryEmailError);
    }

    /// <summary>
    /// Sets the player's Titlte Display Name' to newDisplayName
    /// </summary>
    /// <param name="newDisplayName">New Display Name</param>
    public void SendChangeDisplayNameRequest(string newDisplayName)
    {
        var request = new UpdateUserTitleDisplayNameRequest
        {
            DisplayName = newDisplayName
        };
        PlayFabClientAPI.UpdateUserTitleDisplayName(request, OnUpdateUserTitleDisplayNameSuccess, OnUpdateUserTitleDisplayNameError);
    }

    /// <summary>
    /// Set the Email Notifications on or off
    /// </summary>
    /// <param name="notificationsOn">set to true to turn it on, false to turn it Off</param>
    public void SetEmailNotifications(bool notificationsOn)
    {
        // The cached flag changes only after the write succeeds and user data is refetched. Two
        // calls made before that completes both send a request.
        if (EmailNotifications != notificationsOn)
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string>();
            // Stored as "True" or "False". processUserData reads it back with Boolean.TryParse,
            // which ignores case.
            request.Data.Add(emailNotificationsKey, notificationsOn.ToString());
            // The Facebook email, if any, is saved along with the flag.
            if (!string.IsNullOrEmpty(FacebookHelper.FacebookHelperInstance.Email))
            {
                request.Data.Add(emailKey, FacebookHelper.FacebookHelperInstance.Email);
            }
            PlayFabClientAPI.UpdateUserData(request, OnSetUserDataSuccess, OnSetUserDataError);
        }
    }

    /// <summary>
    /// Set the push notifications on or off
    /// </summary>
    /// <param name="notificationsOn">set to true to turn it on, false to turn it Off</param>
    public void SetPushNotifications(bool notificationsOn)
    {
        if (PushNotifications != notificationsOn)
        {
            UpdateUserDataRequest request = new UpdateUserDataRequest();
            request.Data = new Dictionary<string, string>();
            request.Data.Add(pushNotificationsKey, notificationsOn.ToString());
            PlayFabClientAPI.UpdateUserData(request, OnSetUserDataSuccess, OnSetUserDataError);
        }
    }

    /// <summary>
    /// Sign out current PlayFab account and clear the active user's details
    /// </summary>
    public void SignOut()
    {
        // Push is unregistered before the id is cleared, while the session still belongs to this
        // user.
        PlayFabPushNotifications.UnregisterForPush();
        if (FacebookHelper.FacebookHelperInstance.IsLoggedIn)
        {
            FacebookHelper.FacebookHelperInstance.LogOut();
        }
        PlayfabId = string.Empty;
        Username = string.Empty;
        // After sign-out the display name is empty rather than the initial "Player".
        // processAccountInfo keeps it empty if neither PlayFab nor Facebook supplies a name.
        DisplayName = string.Empty;
        Email = string.Empty;
        // Setting PlayfabId to empty above makes the derived key "_ActiveGames", so it is cleared
        // again here. Email and push notification flags keep their last values.
        activeGamesDataKey = string.Empty;
    }

    #endregion Public Methods

    #region User Data

    /// <summary>
    /// Requests all user data from PlayFab
    /// </summary>
    private void getUserData()
    {
        var request = new GetUserDataRequest();
        PlayFabClientAPI.GetUserData(request, OnGetUserDataSuccess, OnPlayFabError);
    }

    /// <summary>
    /// Call back for a successful display name change
    /// </summary>
    /// <param name="result">The result Data</param>
    private void OnUpdateUserTitleDisplayNameSuccess(UpdateUserTitleDisplayNameResult result)
    {
        DisplayName = result.DisplayName;
        if (OnChangeDisplayNameResultRecived != null)
        {
            OnChangeDisplayNameResultRecived(this, true, string.Empty);
        }
    }

    /// <summary>
    /// Call back for a failed display name change
    /// </summary>
    /// <param name="error">The Error</param>
    private void OnUpdateUserTitleDisplayNameError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
        string errorMessage = getErrorMessageForError(error);

        if (OnChangeDisplayNameResultRecived != null)
        {
            OnChangeDisplayNameResultRecived(this, false, errorMessage);
        }
    }

    /// <summary>
    /// Call back for successfully adding username and password
    /// </summary>
    /// <param name="result">The result Data</param>
    private void OnSetupAccountDetailsSuccess(AddUsernamePasswordResult result)
    {
        Username = result.Username;
        GetAccountInfo();
        // Account info is refetched so that Email reflects the address just added.
        if (OnPlayFabSetupAccountDetailsResultRecived != null)
        {
            OnPlayFabSetupAccountDetailsResultRecived(this, true, string.Empty);
        }
    }

    /// <summary>
    /// Call back for failing to add username and password
    /// </summary>
    /// <param name="error">The Error</param>
    private void OnSetupAccountDetailsError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
        string errorMessage = getErrorMessageForError(error);

        if (OnPlayFabSetupAccountDetailsResultRecived != null)
        {
            OnPlayFabSetupAccountDetailsResultRecived(this, false, errorMessage);
        }
    }

    /// <summary>
    /// Call back for a successful user data update
    /// </summary>
    /// <param name="result">The result Data</param>
    private void OnSetUserDataSuccess(UpdateUserDataResult result)
    {
        //getting user data to update the values on other places as well.
        getUserData();
    }

    /// <summary>
    /// Call back for a failed user data update
    /// </summary>
    /// <param name="error">The Error</param>
    private void OnSetUserDataError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
        string errorMessage = getErrorMessageForError(error);
        if (OnPlayFabSetUserDataFailed != null)
        {
            OnPlayFabSetUserDataFailed(this, errorMessage);
        }
    }

    #endregion User Data
    #region Login

    private void OnRegisterEmailAccountSuccess(RegisterPlayFabUserResult result)
    {
        // Registration does not go through OnLoginSuccess and has no combined info payload. Stats,
        // account info and the shared group are requested one by one instead. The Initialized key
        // is written once the group is created.
        PlayfabId = result.PlayFabId;
        Debug.Log("PlayFab UserId: " + result.PlayFabId);
        StartCoroutine(GetUserStats());
        createActiveGamesServerDataGroup();
        GetAccountInfo();
        // This also leads to AnalyticsHelper.LogLoginEvent, so a sign-up logs both a sign-up and a
        // login event.
        GetPhotonAuthentication();
        AnalyticsHelper.LogSignUpEvent();
    }
    private void OnRegisterEmailAccountError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
        string errorMessage = getErrorMessageForError(error);
        if (OnPlayFabRegisterAccountFailed != null)
        {
            OnPlayFabRegisterAccountFailed(this, errorMessage);
        }
    }

    /// <summary>
    /// Metod called on succesful login to PlayFab
    /// </summary>
    /// <param name="result">The Result Data</param>
    private void OnLoginSuccess(LoginResult result)
    {
        PlayfabId = result.PlayFabId;
        Debug.Log("PlayFab UserId: " + result.PlayFabId);

        // OnLoginSuccess reads PlayerStatistics, AccountInfo and UserData from the payload without
        // null checks. Any login request routed here must therefore ask for all three in
        // InfoRequestParameters.
        userStats = result.InfoResultPayload.PlayerStatistics;
        // Account info is processed before user data because processUserData checks the email
        // field that this call fills in.
        processAccountInfo(result.InfoResultPayload.AccountInfo);

        // The Initialized key is written only after the active-games shared group has been
        // created. Its absence marks a first login, or an earlier one whose group creation failed,
        // so that setup is retried on every login until it succeeds.
        if (result.InfoResultPayload.UserData.ContainsKey(InitializedKey))
        {
            processUserData(result.InfoResultPayload.UserData);
        }
        else
        {
            createActiveGamesServerDataGroup();
            // On a first login PushNotifications is still false, so this always sends an update.
            // Its success triggers getUserData, and that reaches processUserData, which then
            // stores the language and any Facebook email.
            SetPushNotifications(true);
        }

        saveUserIDLocaly();

        StartCoroutine(registerCurrentDeviceForPush());

        GetPhotonAuthentication();
    }


    private void saveUserIDLocaly()
    {
        // Stores the id under userPlayfabID. PlayerPrefs.Save writes it to disk immediately
        // instead of waiting for a normal quit.
        PlayerPrefs.SetString(userIDPrefsKey, PlayfabId);
        PlayerPrefs.Save();
    }

    private string getSavedLocalyUserID()
    {
        // Empty when no id has been saved on this device.
        return PlayerPrefs.GetString(userIDPrefsKey, string.Empty);
    }

    private void GetPhotonAuthentication()
    {
        // A failure here is reported through OnPlayFabLoginProcessFailed, so listeners treat a
        // missing Photon token as a failed login.
        PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest()
        {
            PhotonApplicationId = "YOUR_PHOTON_APP_ID"
        }, OnPhotonAuthenticationSuccess, OnPlayFabLoginError);
    }

    private void OnPhotonAuthenticationSuccess(GetPhotonAuthenticationTokenResult result)
    {
        Debug.Log("Photon Auth Token Recived");
        if (OnPhotonAuthenticationTokenRecived != null)
        {
            // Passes the displayName field as it stands at this moment. Fetches of account info
            // that are still in flight may change it later.
            OnPhotonAuthenticationTokenRecived(this, displayName, PlayfabId, result.PhotonCustomAuthenticationToken);
        }

        // The chat token is requested only after the game token succeeds. A chat failure raises
        // its own event and does not undo the game login.
        PlayFabClientAPI.GetPhotonAuthenticationToken(new GetPhotonAuthenticationTokenRequest()
        {
            PhotonApplicationId = "YOUR_PHOTON_CHAT_APP_ID"
        }, OnPhotonAuthenticationChatSuccess, OnPlayFabChatLoginError);
        AnalyticsHelper.LogLoginEvent();
    }

    private void OnPhotonAuthenticationChatSuccess(GetPhotonAuthenticationTokenResult result)
    {
        Debug.Log("Photon Chat Auth Token Recived");
        if (OnPhotonChatAuthenticationTokenRecived != null)
        {
            OnPhotonChatAuthenticationTokenRecived(this, PlayfabId, result.PhotonCustomAuthenticationToken);
        }
    }


    /// <summary>
    /// Call backs for sending email for account recovery
    /// </summary>
    /// <param name="result">The result data</param>
    private void OnSendAccountRecoveryEmailSuccess(SendAccountRecoveryEmailResult result)
    {
        if (OnPlayFabSendAccountRecoveryEmailResultRecived != null)
        {
            OnPlayFabSendAccountRecoveryEmailResultRecived(this, true, string.Empty);
        }
    }

    /// <summary>
    /// Call backs for sending email for account recovery
    /// </summary>
    /// <param name="error">The error</param>
    private void OnSendAccountRecoveryEmailError(PlayFabError error)
    {
        if (OnPlayFabSendAccountRecoveryEmailResultRecived != null)
        {
            // Unlike the other error paths, this passes the server message without localization.
            OnPlayFabSendAccountRecoveryEmailResultRecived(this, false, error.ErrorMessage);
        }
    }

    /// <summary>
    /// Gets the user account info.
    /// </summary>
    public void GetAccountInfo()
    {
        // Before login PlayfabId is empty, and the request is sent with that empty id.
        PlayFabClientAPI.GetAccountInfo(new GetAccountInfoRequest()
        {
            PlayFabId = PlayfabId
        }, OnGetAccountInfoSuccess, OnPlayFabError);
    }

    /// <summary>
    /// Called back on get account into success.
    /// </summary>
    /// <param name="result">The result data.</param>
    private void OnGetAccountInfoSuccess(GetAccountInfoResult result)
    {
        processAccountInfo(result.AccountInfo);
    }

    /// <summary>
    /// Processes the account info.
    /// </summary>
    /// <param name="accountInfo">Account info.</param>
    private void processAccountInfo(UserAccountInfo accountInfo)
    {
        // The title display name wins. Without one, the Facebook first name is used when logged
        // in. Otherwise the previous name is kept. This writes the field directly and bypasses the
        // DisplayName setter.
        if (string.IsNullOrEmpty(accountInfo.TitleInfo.DisplayName))
        {
            if (FacebookHelper.FacebookHelperInstance.IsLoggedIn && !string.IsNullOrEmpty(FacebookHelper.FacebookHelperInstance.FirstName))
            {
                displayName = FacebookHelper.FacebookHelperInstance.FirstName;
            }
        }
        else
        {
            displayName = accountInfo.TitleInfo.DisplayName;
        }
        Username = accountInfo.Username;
        // PrivateInfo is dereferenced without a check, so the info must include private info.
        Email = accountInfo.PrivateInfo.Email;
    }

    private IEnumerator registerCurrentDeviceForPush()
    {
        // global:: names the type, because the property of the same name is in scope here. The
        // loop is skipped when already registered or when the platform has no push system.
        bool result = PlayFabPushNotifications.IsRegisteredForPushNotifications || !global::PlayFabPushNotifications.IsPushNotificationsSystemEnabledOnCurrentPlatform();
        while (!result)
        {
            // Retries every half second until registration reports success, with no limit. The
            // coroutine lives on this GameObject and ends with it.
            result = PlayFabPushNotifications.RegisterForPush();
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Return the localized error from PlayFab error
    /// </summary>
    /// <param name="error">The PlayFab error</param>
    /// <returns></returns>
    private string getErrorMessageForError(PlayFabError error)
    {
        string errorMessage = error.ErrorMessage;
        switch (error.Error)
        {
            case PlayFabErrorCode.InvalidParams:
                errorMessage = Localization.Get("InvalidParamsKey");
                // For invalid parameters, every detail string is itself passed to Localization.Get
                // and appended after a space, in dictionary order. One detail gives
                // "<InvalidParamsKey text> <detail text>".
                foreach (KeyValuePair<string, List<string>> pair in error.ErrorDetails)
                {
                    List<string> detailsArray = pair.Value;
                    for (int i = 0; i < detailsArray.Count; i++)
                    {
                        errorMessage += " " + Localization.Get(detailsArray[i]);
                    }
                }
                break;
            case PlayFabErrorCode.EmailAddressNotAvailable:
                errorMessage = Localization.Get("EmailAddressNotAvailableKey");
                break;
            case PlayFabErrorCode.UsernameNotAvailable:
                errorMessage = Localization.Get("UsernameNotAvailableKey");
                break;
            case PlayFabErrorCode.NameNotAvailable:
                errorMessage = Localization.Get("NameNotAvailableKey");
                break;
        }
        return errorMessage;
    }

    /// <summary>
    /// Get user statistics after certain delay (used so that Photon can send the statitics to the leaderboard before pulling them)
    /// </summary>
    /// <param name="delay"></param>
    /// <returns></returns>
    private IEnumerator GetUserStats(float delay = 0)
    {
        // With the default of 0, the request still waits until the coroutine resumes.
        yield return new WaitForSeconds(delay);
        var request = new GetPlayerStatisticsRequest();
        PlayFabClientAPI.GetPlayerStatistics(request, OnGetUserStatsSuccess, OnPlayFabError);
    }

    #region ServerData

    /// <summary>
    /// Creates an active games shared server data group
    /// </summary>
    private void createActiveGamesServerDataGroup()
    {
        CreateSharedGroupRequest request = new CreateSharedGroupRequest();
        // Uses the key derived from PlayfabId, so it must run after the id is set.
        request.SharedGroupId = activeGamesDataKey;
        PlayFabClientAPI.CreateSharedGroup(request, OnCreateActiveGamesServerDataGroupSuccess, OnCreateActiveGamesServerDataGroupError);
    }

    #endregion ServerData

    /// <summary>
    /// Called back of CreateActiveGamesServerDataGroupSuccess
    /// </summary>
    /// <param name="result"></param>
    private void OnCreateActiveGamesServerDataGroupSuccess(CreateSharedGroupResult result)
    {
        Debug.Log(result.SharedGroupId + " sharded group created.");
        UpdateUserDataRequest request = new UpdateUserDataRequest();
        request.Data = new Dictionary<string, string>();
        // The value is stored as "True". Only the key's presence is checked at login.
        request.Data.Add(InitializedKey, true.ToString());
        PlayFabClientAPI.UpdateUserData(request, OnSetUserDataSuccess, OnSetUserDataError);
    }

    /// <summary>
    /// Called back of GetUserStatsSuccess
    /// </summary>
    /// <param name="result"></param>
    private void OnGetUserStatsSuccess(GetPlayerStatisticsResult result)
    {
        // This replaces the list rather than filling it, so callers that kept an earlier
        // UserStatistics reference still see the old list.
        userStats = result.Statistics;

        if (OnUserStatisticsRecived != null)
        {
            OnUserStatisticsRecived(this, userStats);
        }
    }

    /// <summary>
    /// Called back of UpdateUserDataSuccess
    /// </summary>
    /// <param name="result"></param>
    private void OnUpdateUserDataSuccess(UpdateUserDataResult result)
    {
        Debug.Log("UpdateUserDataSuccess");
    }

    /// <summary>
    /// Called back of GetUserDataSuccess
    /// </summary>
    /// <param name="result"></param>
    private void OnGetUserDataSuccess(GetUserDataResult result)
    {
        Debug.Log("GetUserDataSuccess");
        processUserData(result.Data);
    }

    /// <summary>
    /// Process the user data from PlayFab Success
    /// </summary>
    /// <param name="userData">The User Data recived</param>
    private void processUserData(Dictionary<string, UserDataRecord> userData)
    {
        UserDataRecord userDataRecord;
        UpdateUserDataRequest request = new UpdateUserDataRequest();
        request.Data = new Dictionary<string, string>();

        //Mail value check
        if (userData.TryGetValue(emailKey, out userDataRecord))
        {
        }
        else if (string.IsNullOrEmpty(email) && !string.IsNullOrEmpty(FacebookHelper.FacebookHelperInstance.Email))
        {
            request.Data.Add(emailKey, FacebookHelper.FacebookHelperInstance.Email);
        }

        //Language value check
        string systemLang = GlobalConsts.GetEnglishLanguageName(GlobalPrefs.Language);
        if (userData.TryGetValue(languageKey, out userDataRecord))
        {
            string lang = userDataRecord.Value;
            if (!string.Equals(systemLang, lang))
            {
                request.Data.Add(languageKey, systemLang);
            }
        }
        else
        {
            request.Data.Add(languageKey, systemLang);
        }

        // Update only when something differs. Each successful update refetches user data and runs
        // this method again. Once email and language are stored, Data stays empty and the
        // update/refetch chain stops.
        if (request.Data.Count > 0)
        {
            PlayFabClientAPI.UpdateUserData(request, OnSetUserDataSuccess, OnSetUserDataError);
        }


        //Email Notifications
        if (userData.TryGetValue(emailNotificationsKey, out userDataRecord))
        {
            bool boolValue;
            // An unparsable value leaves the previous flag unchanged. A missing key resets it to
            // false.
            if (Boolean.TryParse(userDataRecord.Value, out boolValue))
            {
                EmailNotifications = boolValue;
            }
        }
        else
        {
            EmailNotifications = false;
        }

        //PushNotifiactions
        if (userData.TryGetValue(pushNotificationsKey, out userDataRecord))
        {
            bool boolValue;
            if (Boolean.TryParse(userDataRecord.Value, out boolValue))
            {
                PushNotifications = boolValue;
            }
        }
        else
        {
            PushNotifications = false;
        }
    }

    /// <summary>
    /// Called back of GetSharedGroupDataSuccess
    /// </summary>
    /// <param name="result"></param>
    private void OnGetSharedGroupDataSuccess(GetSharedGroupDataResult result)
    {
        Debug.Log("GetUserDataSuccess");
        Debug.Log("Saved Keys Count: " + result.Data.Count);
        string savedKey = "SavedGame";
        // The saved game is split across keys. "SavedGame" holds the part count n, and the parts
        // are "SavedGame0" to "SavedGame(n-1)". For example, n = 3 joins SavedGame0, SavedGame1
        // and SavedGame2. A missing key throws KeyNotFoundException, and a non-numeric count
        // throws FormatException.
        int splitsCount = int.Parse(result.Data[savedKey].Value);
        Debug.Log("Number Of splits: " + splitsCount);
        // Part 0 is read even when the count is 0 or less, so at least one part must exist.
        string savedLogJson = result.Data[savedKey + 0].Value;
        for (int i = 1; i < splitsCount; i++)
        {
            savedLogJson += result.Data[savedKey + i].Value;
        }
        Debug.Log("Saved log leght: " + savedLogJson.Length);
    }

    /// <summary>
    /// Called back of CreateActiveGamesServerDataGroupError
    /// </summary>
    /// <param name="error"></param>
    private void OnCreateActiveGamesServerDataGroupError(PlayFabError error)
    {
        // Group creation failures are only logged. No event is raised, and Initialized stays
        // unwritten.
        OnPlayFabError(error);
    }

    /// <summary>
    /// Called back of OnPlayFabError
    /// </summary>
    /// <param name="error"></param>
    private void OnPlayFabError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
    }

    /// <summary>
    /// Called back of OnPlayFabLoginError
    /// </summary>
    /// <param name="error"></param>
    private void OnPlayFabLoginError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
        if (OnPlayFabLoginProcessFailed != null)
        {
            OnPlayFabLoginProcessFailed(this, error.ErrorMessage);
        }
    }

    /// <summary>
    /// Called back of OnPlayFabChatLoginError
    /// </summary>
    /// <param name="error"></param>
    private void OnPlayFabChatLoginError(PlayFabError error)
    {
        Debug.Log(error.ErrorMessage);
        if (OnPlayFabChatLoginProcessFailed != null)
        {
            OnPlayFabChatLoginProcessFailed(this, error.ErrorMessage);
        }
    }

    public void CreateSharedGroup(string groupId)
    {
        CreateSharedGroupRequest request = new CreateSharedGroupRequest();
        request.SharedGroupId = groupId;
        PlayFabClientAPI.CreateSharedGroup(request, OnCreateSharedGroupSuccess, OnPlayFabError);
    }

    private void OnCreateSharedGroupSuccess(CreateSharedGroupResult result)
    {
        Debug.Log("CreateSharedGroupSuccess");
    }

    private void OnUpdateSharedGroupSuccess(UpdateSharedGroupDataResult result)
    {
        Debug.Log("UpdateSharedGroupSuccess");
    }

    #endregion Login
}
