/*
 * Runs multiplayer for a turn-based game with bidding, turns and surrender, as one persistent
 * Unity singleton over a Photon load-balancing client, a Photon chat client and a PlayFab login
 * layer. Login goes through PlayFab, and its token callback is what connects the game client.
 * State changes, room events and custom events from that client come back through handlers here,
 * which re-raise them as this class's own events. Most shared game state lives in room custom
 * properties: per-actor keys for readiness, in-game index and restart requests, five color slots,
 * a zipped save log and a rolling chat history. A servicer object pumps the client and drives the
 * synchronized turn timer.
 */
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Events;

public class MultiplayerHelper : MonoBehaviour
{
    /// <summary>
    /// Copied onto the game client in InitPhoton, together with MultiplayerAppVersion, before any
    /// connection is made.
    /// </summary>
    public const string PhotonAppID = "YOUR_PHOTON_APP_ID";
    public const string PhotonChatAppID = "YOUR_PHOTON_CHAT_APP_ID";
    public const string MultiplayerAppVersion = "1.0.0";

    private static MultiplayerHelper multiplayerHelperInstance = null;
    /// <summary>
    /// One WebFlags instance shared by every property write and event that passes it, so all of
    /// those requests carry the same flag value; nothing in this class changes it after creation.
    /// </summary>
    private static WebFlags sendToWebhookFlag = new WebFlags(1);

    /// <summary>
    /// Room property key of the zipped save log, written by SaveGameRemote and read back by
    /// GetRemoteLog.
    /// </summary>
    private const string logSaveKey = "l";
    /// <summary>
    /// Byte event codes sent with OpRaiseEvent and dispatched by value in OnCustomEvent. Each code
    /// must stay unique, and a received code that the switch there does not list is ignored.
    /// </summary>
    public class CustomGameEventCode
    {
        public const byte GameStarts = 10;
        public const byte MoveBid = 11;
        public const byte EndBid = 12;
        public const byte SelectFirstPlayer = 13;
        public const byte MoveCompleteTurn = 14;
        public const byte Surrender = 15;
        public const byte ChatMsg = 20;
    }
    /// <summary>
    /// Room keys written alongside the log on each SaveGameRemote call; ActorNumberTurnKey holds a
    /// Photon actor number and is what IsPlayerTurn compares against.
    /// </summary>
    public const string ActorNumberTurnKey = "t";
    public const string ActorNickTurnKey = "tn";
    public const string GameEndedKey = "ge";
    public const string GamePhaseKey = "gp";
    public const string GameCurrentRoundNumberKey = "grn";
    public const string GameAmountOfRoundsKey = "gar";
    public const string GameLastMoveTimestampKey = "glm";
    /// <summary>
    /// RestartedGameKey is one room-wide bool set by PrepareRoomToStartAgain. ActorRequestedRestart
    /// is a prefix with an actor number appended, giving one bool per actor, e.g. actor 2 uses
    /// ActorRequestedRestart + 2.
    /// </summary>
    public const string RestartedGameKey = "rg";
    public const string ActorRequestedRestart = "arr";
    /// <summary>
    /// Prefixes for per-actor room properties with the actor number appended, so actor 3's ready
    /// flag is playerReadyKey + 3 and its in-game index playerInGameIdKey + 3. playerColorKey
    /// instead takes a color index from 0 to 4, and its value is the owning actor number, with 0
    /// meaning the color is free.
    /// </summary>
    private const string playerReadyKey = "r";
    private const string playerInGameIdKey = "i";
    private const string playerColorKey = "pc";
    /// <summary>
    /// The last-seen key lives on the local actor's own properties; the other chat keys take a slot
    /// index from 0 to ChatSizeHistory - 1, and together the four keys with the same index hold one
    /// stored room chat message.
    /// </summary>
    private const string chatLastSeenMessageInRoomKey = "clm";
    private const string chatMessageKey = "c";
    private const string chatMessageActorKey = "ca";
    private const string chatMessageNickKey = "cn";
    private const string chatMessageTimeKey = "ct";
    /// <summary>
    /// Number of room chat slots kept in room properties; once they are full, the oldest message is
    /// dropped first.
    /// </summary>
    public const int ChatSizeHistory = 8;

    /// <summary>
    /// Room option keys filled by CreateRoom; all except the password are always published to the
    /// lobby, and the password only when one was given.
    /// </summary>
    public const string RoomOptionsPasswordKey = "p";
    public const string RoomOptionsMapNumberKey = "m";
    public const string RoomOptionsDisplayNameKey = "n";
    public const string RoomOptionsGoodTokensKey = "vgt";
    public const string RoomOptionsThreeGamesSetKey = "vtgs";
    public const string RoomOptionsMountainsExpansionKey = "vme";
    public const string RoomOptionsSyncTurnTime = "stt";

    public const int GamesForPlayerLimit = 8;
    

    /// <summary>
    /// Events re-raised from client and PlayFab callbacks. Every raise in this class null-checks
    /// the event first, so an event with no subscriber is skipped without error.
    /// </summary>
    public event OnRoomChatMessageArrivedHandler OnRoomChatMessageArrived;
    public event OnGlobalChatMessagesArrivedHandler OnGlobalChatMessagesArrived;
    public event OnGlobalChatHistoryArrivedHandler OnGlobalChatHistoryArrived;

    public event OnGameStartedHandler OnGameStarted;
    public event OnOtherPlayerBidHandler OnOtherPlayerBid;
    public event OnBidEndHandler OnBidEnd;
    public event OnOtherPlayerCompletedTurnHandler OnOtherPlayerCompletedTurn;
    public event OnOtherPlayerSelectFirstPlayerHandler OnOtherPlayerSelectFirstPlayer;
    public event OnOtherPlayerSurrenderHandler OnOtherPlayerSurrender;

    public event OnTurnTimeLimitReachedHandler OnTurnTimeLimitReached;

    public event OnGamesListRecivedHanlder OnGamesListRecived;
    public event OnJoinedHanlder OnJoined;
    public event OnLeavedHanlder OnLeaved;
    public event OnOtherPlayerJoinedHanlder OnOtherPlayerJoined;
    public event OnOtherPlayerLeftHanlder OnOtherPlayerLeft;
    public event OnCreateOrJoinToRoomFailedHanlder OnCreateOrJoinToRoomFailed;

    public event OnUserLoginOperationResultRecivedHandler OnUserLoginOperationResultRecived;
    public event OnSendAccountRecoveryEmailResultRecivedHandler OnSendAccountRecoveryEmailResultRecived;
    public event OnSignUpNewUserFailedHandler OnSignUpNewUserFailed;
    public event OnSetupAccountDetailsResultRecivedHandler OnSetupAccountDetailsResultRecived;
    public event OnChangeDisplayNameHandler OnChangeDisplayName;
    public event OnUserDisconnectedHandler OnUserDisconnected;

    public event OnTimeElapsedHandler OnTimeElapsed;

    PhotonGameClient photonGameClient;
    PhotonChatClient photonChatClient;
    PhotonServicer photonServicer;
    public const float DefaultTurnTime = 180;
    /// <summary>
    /// Seconds left in the current synchronized turn; StartTurnTimer sets it and GameClientService
    /// lowers it, and ticking stops once it is no longer above zero.
    /// </summary>
    private float remainingTurnTime = 0;

    /// <summary>
    /// True only after the saved-games list has arrived since the last client state change;
    /// OnStateChanged clears it on every transition, OnSavedGamesListUpdate sets it, and
    /// IsLocalClientAbleToJoinRoom waits for it.
    /// </summary>
    private bool gamesListRecivedAfterJoinedToLobby;

    /// <summary>
    /// Set when the lobby is joined and cleared by SignOut and OnDisconnected; Update compares it
    /// with IsConnected to notice a dropped connection once.
    /// </summary>
    private bool connected = false;
    /// <summary>
    /// Millisecond timestamp of the previous timer tick, used to turn wall-clock time into the
    /// seconds taken off remainingTurnTime.
    /// </summary>
    private long lastTimeStamp;

    /// <summary>
    /// Starts true, so the first arrival at the master server raises a successful login result. It
    /// is cleared there and set again on disconnect, so later returns to the master state without a
    /// disconnect in between don't repeat the login event.
    /// </summary>
    bool wasDisconected = true;
    public bool IsConnected
    {
        get
        {
            return photonGameClient != null && photonGameClient.IsConnected;
        }
    }
    public bool IsConnectedAndInRoom
    {
        get
        {
            return IsConnected && photonGameClient.CurrentRoom != null;
        }
    }
    /// <summary>
    /// Joining needs a connection, no current room, the lobby state and a saved-games list received
    /// after the latest state change; JoinToRoom depends on that list to tell a new join from a
    /// rejoin.
    /// </summary>
    public bool IsLocalClientAbleToJoinRoom
    {
        get
        {
            return IsConnected && photonGameClient.CurrentRoom == null && photonGameClient.State == ExitGames.Client.Photon.LoadBalancing.ClientState.JoinedLobby && gamesListRecivedAfterJoinedToLobby;
        }
    }
    /// <summary>
    /// The owner is the first entry of getPlayersInRoomList, which is sorted by ascending actor
    /// number, so it is the lowest actor number still listed, not necessarily the Photon master
    /// client. Outside a room this returns false.
    /// </summary>
    public bool IsLocalPlayerRoomOwner()
    {
        bool owner = IsConnectedAndInRoom;
        if (owner)
        {
            List<Player> Players = getPlayersInRoomList();
            if (Players.Count > 0)
                owner = Players[0].ID == photonGameClient.LocalPlayer.ID;
        }
        return owner;
    }
    /// <summary>
    /// Same lowest-actor rule as IsLocalPlayerRoomOwner; -1 means not in a room or no players
    /// listed.
    /// </summary>
    public int GetRoomOwnerActorID()
    {
        int ownerID = -1;
        if (IsConnectedAndInRoom)
        {
            List<Player> Players = getPlayersInRoomList();
            if (Players.Count > 0)
                ownerID = Players[0].ID;
        }
        return ownerID;
    }
    /// <summary>
    /// Forwards the background flag to the servicer and the chat client; either may be null before
    /// login or after quit, and a null one is skipped.
    /// </summary>
    public void SetBackgroundService(bool backgroundService)
    {
        if(photonServicer != null)
        {
            photonServicer.SetBackgroundService(backgroundService);
        }
        if(photonChatClient != null)
        {
            photonChatClient.SetBackgroundService(backgroundService);
        }
    }
    public string DisplayName
    {
        get
        {
            return PlayFabIntegration.PlayFabIntegrationInstance.DisplayName;
        }
    }
    public float RemainingTurnTime
    {
        get
        {
            return remainingTurnTime;
        }
    }
    
    /// <summary>
    /// A room counts as synchronized when its turn time option is above zero. Rooms without the
    /// option, or created with 0, are untimed, and GameClientService then leaves the timer alone.
    /// </summary>
    public bool IsSyncGame()
    {
        bool syncGame = false;
        if(IsConnectedAndInRoom && photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsSyncTurnTime))
        {
            syncGame = (float)photonGameClient.CurrentRoom.CustomProperties[RoomOptionsSyncTurnTime] > 0;
        }
        return syncGame;
    }

    /// <summary>
    /// Lazily creates a GameObject hosting the component. AddComponent runs Awake at once, which
    /// stores the instance, makes it survive scene loads and initializes the Photon client, so the
    /// field is already set when this returns.
    /// </summary>
    public static MultiplayerHelper Instance
    {
        get
        {
            if ( multiplayerHelperInstance == null )
            {
                GameObject go = new GameObject();
                go.name = "MultiplayerHelper";

                multiplayerHelperInstance = go.AddComponent<MultiplayerHelper> ();
            }

            return multiplayerHelperInstance;
        }
    }

    public static bool IsMultiplayerHelperInstanceActive
    {
        get
        {
            return ((multiplayerHelperInstance != null) ? true : false);
        }
    }

    /// <summary>
    /// Keeps the first instance and destroys the GameObject of any later copy, so a scene copy next
    /// to an existing instance does not create a second Photon client.
    /// </summary>
    void Awake ()
    {
        if ( multiplayerHelperInstance == null || multiplayerHelperInstance == this )
        {
            multiplayerHelperInstance = this;

            //dzięki temu ustawieniu wszystkie wielgraczowe komponenty mogą wysyłać wiadomości mimo tego że okno jest nieaktywne 
            Application.runInBackground = true;

            //inicjalizacja libki do obsługi multiplayera
            InitPhoton();

            //nie chce niszczenia w sceach tego conera
            DontDestroyOnLoad ( this.gameObject );
        }
        else if( multiplayerHelperInstance != this )
        {
            Destroy ( gameObject );
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Account flows are asynchronous: the public request methods only start a PlayFab or
        // Facebook call, and the outcome arrives through these handlers, which re-raise it as this
        // class's events. The two Photon token handlers are what open the game and chat
        // connections.
        PlayFabIntegration.PlayFabIntegrationInstance.OnPhotonAuthenticationTokenRecived += OnAuthenticationTokenRecived;
        PlayFabIntegration.PlayFabIntegrationInstance.OnPhotonChatAuthenticationTokenRecived += OnPhotonChatAuthenticationTokenRecived;
        PlayFabIntegration.PlayFabIntegrationInstance.OnPlayFabLoginProcessFailed += OnPlayFabLoginProcessFailed;
        PlayFabIntegration.PlayFabIntegrationInstance.OnPlayFabChatLoginProcessFailed += OnPlayFabChatLoginProcessFailed;
        PlayFabIntegration.PlayFabIntegrationInstance.OnPlayFabSendAccountRecoveryEmailResultRecived += OnPlayFabSendAccountRecoveryEmailResultRecived;
        PlayFabIntegration.PlayFabIntegrationInstance.OnPlayFabRegisterAccountFailed += OnPlayFabRegisterAccountFailed;
        PlayFabIntegration.PlayFabIntegrationInstance.OnPlayFabSetupAccountDetailsResultRecived += OnPlayFabSetupAccountDetailsResultRecived;
        PlayFabIntegration.PlayFabIntegrationInstance.OnChangeDisplayNameResultRecived += OnChangeDisplayNameResultRecived;

        FacebookHelper.FacebookHelperInstance.OnUserLoggedToFacebook += OnUserLoggedToFacebook;
    }

    // Update is called once per frame
    void Update ()
    {
        // Polls for a dropped connection: once the lobby was reached, losing IsConnected calls
        // OnDisconnected, which clears connected so this fires only once per loss.
        if ( connected && !IsConnected )
        {
            OnDisconnected ( this );
        }
    }

    void OnDestroy ()
    {
        // Only the stored instance clears the static field, so destroying a duplicate in Awake
        // does not drop the live singleton.
        if ( this == multiplayerHelperInstance )
        {
            multiplayerHelperInstance = null;
        }
    }

    public void OnApplicationQuit ()
    {
        // The game client is disconnected and its peer thread stopped only while it is connected;
        // the chat client and servicer are torn down either way, and the fields are nulled so a
        // later Connect builds fresh objects through InitPhoton.
        if ( photonGameClient != null && ( photonGameClient.loadBalancingPeer != null ) && photonGameClient.IsConnected )
        {
            photonGameClient.Disconnect ();
            photonGameClient.loadBalancingPeer.StopThread ();
        }

        if(photonChatClient != null)
        {
            PhotonChatClient.DestoryPhotonChatClient(photonChatClient);
            photonChatClient = null;
        }

        PhotonServicer.DestroyPhotonServicer(photonServicer);
        photonServicer = null;
        photonGameClient = null;
    }

    /// <summary>
    /// Returns true when a PlayFab login was requested, not when it succeeded; the result arrives
    /// later through OnUserLoginOperationResultRecived. An already connected client gets false and
    /// no request is made.
    /// </summary>
    public bool LoginToMultiplayer ( string username, string password )
    {
        bool loginRequestStarted = false;

        if ( !IsConnected )
        {
            PlayFabIntegration.PlayFabIntegrationInstance.LoginToPlayFab ( username, password );

            loginRequestStarted = true;
        }

         return loginRequestStarted;
    }

    /// <summary>
    /// Metoda loguje do multiplayera za pomoca zachowanego tokenu - czyli logowanie "autentyczne"
    /// </summary>
    /// <returns></returns>
    public bool LoginToMultiplayer ()
    {
        bool loginRequestStarted = false;

        if (!IsConnected)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.LoginToPlayFab();

            loginRequestStarted = true;
        }

        return loginRequestStarted;
    }

    /// <summary>
    /// With an existing Facebook session the token goes straight to PlayFab; otherwise a Facebook
    /// login starts and OnUserLoggedToFacebook continues with PlayFab once it succeeds. The bool
    /// only says a request was started.
    /// </summary>
    public bool LoginViaFacebook()
    {
        bool loginRequestStarted = false;
        if (!IsConnected)
        {
            FacebookHelper facebookHelper = FacebookHelper.FacebookHelperInstance;
            if (facebookHelper.IsLoggedIn)
            {
                PlayFabIntegration.PlayFabIntegrationInstance.LoginViaFacebook(facebookHelper.AccesToken);
                loginRequestStarted = true;
            }
            else
            {
                loginRequestStarted = facebookHelper.LogIn();
            }
        }
        return loginRequestStarted;
    }

    /// <summary>
    /// Second half of LoginViaFacebook: success forwards the token to PlayFab unless the client is
    /// already connected, and failure is reported as a failed login with Facebook's message.
    /// </summary>
    private void OnUserLoggedToFacebook(System.Object sender, bool success, string accesToken, string errorMessage)
    {
        if(success && !IsConnected)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.LoginViaFacebook(accesToken);
        }
        if(!success && OnUserLoginOperationResultRecived != null)
        {
            OnUserLoginOperationResultRecived.Invoke(this, false, errorMessage);
        }
    }
    /// <summary>
    /// The request methods below only check that the device has some network reachability and then
    /// start the PlayFab call; the bool reflects that check, and the real outcome comes through the
    /// matching event where one exists.
    /// </summary>
    public bool SendAccountRecoveryEmail(string email)
    {
        bool internetAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        if(internetAvailable)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.SendAccountRecoveryEmail(email);
        }
        return internetAvailable;
    }
    public bool SendChangeDisplayNameRequest(string newDisplayName)
    {
        bool internetAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        if(internetAvailable)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.SendChangeDisplayNameRequest(newDisplayName);
        }
        return internetAvailable;
    }
    public bool SendSetEmailNotificationsRequest(bool notificationsOn)
    {
        bool internetAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        if(internetAvailable)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.SetEmailNotifications(notificationsOn);
        }
        return internetAvailable;
    }
    public bool SendSetPushNotificationsRequest(bool notificationsOn)
    {
        bool internetAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        if(internetAvailable)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.SetPushNotifications(notificationsOn);
        }
        return internetAvailable;
    }
    /// <summary>
    /// Wylogowuje z multiplayera oraz sesji pfa
    /// </summary>
    /// <returns></returns>
    public bool SignOut ()
    {
        bool operationSuccess = false;
        if (IsConnected)
        {
            operationSuccess = true;
            // Clearing connected before Disconnect keeps Update's drop check from also calling
            // OnDisconnected because of this sign-out.
            connected = false;

            photonGameClient.Disconnect ();
            PlayFabIntegration.PlayFabIntegrationInstance.SignOut ();
        }
        return operationSuccess;
    }

    public bool SignUpNewUser ( string username, string email, string password, string displayName )
    {
        bool internetAvailable = Application.internetReachability != NetworkReachability.NotReachable;
        if (internetAvailable)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.RegisterEmailPlayFabAccount ( username, email, password, displayName );
        }
        return internetAvailable;
    }

    /// <summary>
    /// Unlike SignUpNewUser, this also needs IsConnected, so it only works for a session that is
    /// already logged in to Photon.
    /// </summary>
    public bool SetupAccountDetails(string username, string email, string password )
    {
        bool accessToNetwork = Application.internetReachability != NetworkReachability.NotReachable && IsConnected;
        if (accessToNetwork)
        {
            PlayFabIntegration.PlayFabIntegrationInstance.SetupAccountDetails(username, email, password);
        }
        return accessToNetwork;
    }
    private void OnPlayFabRegisterAccountFailed(System.Object sender, string errorMessage)
    {
        if(OnSignUpNewUserFailed != null)
        {
            OnSignUpNewUserFailed.Invoke(this, errorMessage);
        }
    }
    private void OnPlayFabSetupAccountDetailsResultRecived(System.Object sender, bool succes, string errorMessage)
    {
        if(OnSetupAccountDetailsResultRecived != null)
        {
            OnSetupAccountDetailsResultRecived.Invoke(this, succes, errorMessage);
        }
    }
    private void OnChangeDisplayNameResultRecived(System.Object sender, bool success, string errorMessage)
    {
        if(OnChangeDisplayName != null)
        {
            OnChangeDisplayName.Invoke(this, success, errorMessage);
        }
    }
    /// <summary>
    /// Called by the servicer created in InitPhoton. A background call only flushes outgoing
    /// commands, while a normal call runs Service, which also dispatches incoming events and state
    /// changes to the handlers here. In a timed game it then takes the elapsed wall time off
    /// remainingTurnTime.
    /// </summary>
    private void GameClientService(bool backgroundCall = false)
    {
        if (photonGameClient != null)
        {
            if (backgroundCall)
            {
                photonGameClient.loadBalancingPeer.SendOutgoingCommands();
            }
            else
            {
                photonGameClient.Service();
            }

            if (IsSyncGame() && remainingTurnTime > 0)
            {
                long newTimeStamp = GlobalConsts.NowTimeInMilliseconds;
                // Example: lastTimeStamp 5000 ms and now 5250 ms give 250 ms, divided to 0.25 s
                // and subtracted; the stamp then moves forward, so the next tick counts only new
                // time.
                float deltaTime = newTimeStamp - lastTimeStamp;
                deltaTime = deltaTime / 1000;
                lastTimeStamp = newTimeStamp;

                remainingTurnTime -= deltaTime;

                if (OnTimeElapsed != null)
                {
                    OnTimeElapsed(this, remainingTurnTime);
                }

                // When the time runs out, the limit event is raised with the value clamped to 0.
                // In either case remainingTurnTime is no longer above 0, so ticking stops until
                // StartTurnTimer sets a new value.
                if (remainingTurnTime <= 0)
                {
                    if (OnTurnTimeLimitReached != null)
                    {
                        remainingTurnTime = 0;
                        OnTurnTimeLimitReached(this);
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Returns a new list made by GetRange, so callers can't change the client's own list (the
    /// entries themselves are shared); when disconnected it returns an empty list.
    /// </summary>
    public List<RoomGameInfo> GetSavedGamesInfo()
    {
        List<RoomGameInfo> roomInfo;

        if (IsConnected)
        {
            roomInfo = photonGameClient.SavedGames.GetRange(0, photonGameClient.SavedGames.Count);
        }
        else
        {
            roomInfo = new List<RoomGameInfo>();
        }

        return roomInfo;
    }

    /// <summary>
    /// Turns the whole local GameState into text, zips it and writes it to the room with summary
    /// keys for the current player, phase and rounds. After a successful request, inactive players
    /// get push notifications: everyone inactive once a set of games has ended, or only the player
    /// on turn during the action phase.
    /// </summary>
    public bool SaveGameRemote()
    {
        bool saved = false;

        if (IsConnectedAndInRoom)
        {
            GameState gameState = GameState.GameStateInstance;
            string logString = GameDataManager.SaveGameToFormatedString(new ComplexGameInfo(gameState));
            byte[] logZip = StringZipper.Zip(logString);

            // The turn key stores a Photon actor number, found by matching the current player's
            // in-game index against each player's stored index; -1 means no match, and then
            // nothing is saved.
            int actorNumber = GetActorNumberFromPlayerInGameId (gameState.CurrentPlayer.ID);
            if (actorNumber > -1)
            {
                Hashtable changeTable = new Hashtable();
                changeTable[logSaveKey] = logZip;
                changeTable[ActorNumberTurnKey] = actorNumber;
                changeTable[GameEndedKey] = gameState.IsSetOfGamesEnded;
                changeTable[ActorNickTurnKey] = gameState.CurrentPlayer.Name;
                changeTable[GamePhaseKey] = gameState.GamePhase;
                changeTable[GameCurrentRoundNumberKey] = gameState.RoundNumber;
                changeTable[GameAmountOfRoundsKey] = gameState.RoundsAmount;
                changeTable[GameLastMoveTimestampKey] = gameState.LastMoveTimeInMiliseconds;

                saved = photonGameClient.OpSetPropertiesOfRoom (changeTable, null, sendToWebhookFlag);

                if (saved)
                {
                    if (gameState.IsSetOfGamesEnded)
                    {
                        List<MultiplayerPlayerInfo> playersInfo = GetMultiplayerPlayersInfoList();
                        for (int i = 0; i < playersInfo.Count; i++)
                        {
                            if (!playersInfo[i].IsActive)
                            {
                                sendNotificationToPlayerInRoom(playersInfo[i].ActorNumber, photonGameClient.CurrentRoom.Name, PushNotificationType.EndGame);
                            }
                        }
                    }
                    else if (gameState.GamePhase == GamePhase.Action)
                    {
                        // An actor missing from the room's player table yields the default struct,
                        // whose IsActive is false, so a notification is still requested for it.
                        MultiplayerPlayerInfo playerInfo = getMultiplayerPlayerInfoFromActorNumber(actorNumber);
                        if (!playerInfo.IsActive)
                        {
                            sendNotificationToPlayerInRoom(actorNumber, photonGameClient.CurrentRoom.Name, PushNotificationType.Turn);
                        }
                    }
                }
            }
        }
        return saved;
    }

    private bool setPlayerTurn(int actorNumber)
    {
        bool set = false;

        if (IsConnectedAndInRoom && photonGameClient.CurrentRoom.Players.ContainsKey(actorNumber))
        {
            Hashtable changeTable = new Hashtable ();
            changeTable[ActorNumberTurnKey] = actorNumber;

            set = photonGameClient.OpSetCustomPropertiesOfRoom (changeTable, null, false);
        }

        return set;
    }

    /// <summary>
    /// Returns the unzipped save log, or an empty string outside a room or before any log was
    /// saved; the room properties are written to the debug log first.
    /// </summary>
    public string GetRemoteLog ()
    {
        string remoteLog = string.Empty;

        if (IsConnectedAndInRoom)
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;

            Debug.Log (string.Format("Room Properties: {0}", SupportClass.DictionaryToString(roomProperties)));

            if ( roomProperties.ContainsKey (logSaveKey) )
            {
                remoteLog = StringZipper.Unzip ( (byte[])roomProperties[logSaveKey] );
            }
        }

        return remoteLog;
    }

    /// <summary>
    /// A game counts as started once the phase key holds anything other than NoPhase. A room
    /// without the key, like a newly created one, is not started, and PrepareRoomToStartAgain
    /// writes NoPhase to make a finished room startable again.
    /// </summary>
    public bool IsGameStarted()
    {
        bool started = false;
        if (IsConnectedAndInRoom)
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;

            if(roomProperties.ContainsKey(GamePhaseKey))
            {
                started = !((GamePhase) roomProperties[GamePhaseKey] == GamePhase.NoPhase);
            }
        }
        return started;
    }
    /// <summary>
    /// Sets the restart flag to false in the room's own cached property table and sends that whole
    /// table as the update; when the flag key is absent, the table is sent unchanged.
    /// </summary>
    private bool clearRestartGameFlag()
    {
        bool success = false;
        if(IsConnectedAndInRoom)
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;
            if(roomProperties.ContainsKey(RestartedGameKey))
            {
                roomProperties[RestartedGameKey] = false;
            }
            success = photonGameClient.OpSetCustomPropertiesOfRoom(roomProperties, null, null);
        }
        return success;
    }
    /// <summary>
    /// Flaga zostaje zresetowana w trakcie losowania rozpoczynajacego gracza
    /// </summary>
    /// <returns></returns>
    public bool RequestStartAgainForLocalPlayer()
    {
        // The first player to ask prepares the room (phase back to NoPhase, restarted flag on,
        // ready flags cleared) and then marks their own request. Once the room is marked
        // restarted, later players only mark their own request. A failed preparation leaves the
        // local request unset.
        bool success = false;
        if(IsConnectedAndInRoom)
        {
            // Sprawdzam czy gra zostala wczesniej zrestartowana
            if(!HasGameBeenRestarted())
            {
                if(PrepareRoomToStartAgain())
                {
                    success = setLocalPlayerStartAgainRequestedFlag();
                }
            }
            else
            {
                success = setLocalPlayerStartAgainRequestedFlag();
            }
        }
        return success;
    }
    /// <summary>
    /// Clears room properties so it will be ready to start game again
    /// </summary>
    /// <returns></returns>
    public bool PrepareRoomToStartAgain()
    {
        // Returns false without writing when the room is already marked restarted, so only one
        // preparation runs per restart; the ready reset runs only if the phase and flag write was
        // sent.
        bool success = false;
        if(IsConnectedAndInRoom)
        {
            if(!HasGameBeenRestarted())
            {
                Hashtable roomProperties = new Hashtable();

                roomProperties[GamePhaseKey] = GamePhase.NoPhase;
                roomProperties[RestartedGameKey] = true;

                if(photonGameClient.OpSetCustomPropertiesOfRoom(roomProperties, null, null))
                {
                    success = resetAllPlayersReadyToPlayStatus();
                }
            }
        }
        return success;
    }
    public bool HasGameBeenRestarted()
    {
        bool restarted = false;
        if(IsConnectedAndInRoom)
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;
            if(roomProperties.ContainsKey(RestartedGameKey))
            {
                restarted = (bool)roomProperties[RestartedGameKey];
            }
        }
        return restarted;
    }
    /// <summary>
    /// Returns false without touching readiness unless the room is marked restarted.
    /// </summary>
    public bool SetLocalPlayerReadyToPlayIfGameWasRestarted()
    {
        bool success = false;
        if(HasGameBeenRestarted())
        {
            success = SetLocalPlayerReadyToPlay();
        }
        return success;
    }
    /// <summary>
    /// Sets ActorRequestedRestart plus the local actor number to true, e.g. local actor 4 writes
    /// that prefix followed by 4.
    /// </summary>
    private bool setLocalPlayerStartAgainRequestedFlag()
    {
        bool success = false;
        if(IsConnectedAndInRoom)
        {
            Hashtable roomProperties = new Hashtable();

            roomProperties[ActorRequestedRestart + photonGameClient.LocalPlayer.ID] = true;

            success = photonGameClient.OpSetCustomPropertiesOfRoom(roomProperties, null, sendToWebhookFlag);
        }
        return success;
    }
    /// <summary>
    /// Metoda wykonywana przed rozpoczeciem gry w innym przypadku po rozegranej ostaniej turze moze do nas przyjsc wiadomosc od klienta ze znacznikiem na chcialem zrestartowac
    /// wtedy bedzie trzeba po ukonczeniu tury wyczyscic ten znacznik ( porownywanie game id graczy wszystko zjebie)
    /// </summary>
    /// <returns></returns>
    private bool clearAllPlayersStartAgainRequestedFlags()
    {
        // Writes false under the restart-request key of every actor currently listed, all in one
        // property update.
        bool success = false;
        if(IsConnectedAndInRoom)
        {
            List<Player> players = getPlayersInRoomList();
            Hashtable roomProperties = new Hashtable();

            for (int i = 0; i < players.Count; i++)
            {
                roomProperties[ActorRequestedRestart + players[i].ID] = false;
            }

            success = photonGameClient.OpSetCustomPropertiesOfRoom(roomProperties, null, sendToWebhookFlag);
        }
        return success;
    }


    /// <summary>
    /// All ready flags are reset in one update, so CanGameBeStarted stays false until every player
    /// sets ready again.
    /// </summary>
    private bool resetAllPlayersReadyToPlayStatus()
    {
        bool success = false;
        if(IsConnectedAndInRoom)
        {
            Hashtable roomProperties = new Hashtable();
            List<Player> players = getPlayersInRoomList();

            for (int i = 0; i < players.Count; i++)
            {
                Debug.Log("Resetowanie statusu gracza o id: " + players[i].ID);
                roomProperties[playerReadyKey + players[i].ID] = false;
            }

            success = photonGameClient.OpSetCustomPropertiesOfRoom(roomProperties, null, null);
        }
        return success;
    }
    /// <summary>
    /// True when the room is closed and getPlayersCount reports one player or none.
    /// </summary>
    public bool IsOnlyPlayerInClosedRoom()
    {
        bool closedRoom = false;

        if(IsConnectedAndInRoom)
        {
            int playersInRoomCount = getPlayersCount();
            bool roomOpenStatus = photonGameClient.CurrentRoom.IsOpen;

            closedRoom = playersInRoomCount <= 1 && !roomOpenStatus;
        }

        return closedRoom;
    }
    /// <summary>
    /// Only the owner (lowest actor number) can reopen, and only before the game has started;
    /// CloseRoom has no started check, which StartGame relies on when it closes the room.
    /// </summary>
    public void OpenRoom()
    {
        if(IsLocalPlayerRoomOwner() && !IsGameStarted())
        {
            photonGameClient.CurrentRoom.IsOpen = true;
            photonGameClient.CurrentRoom.IsVisible = true;
        }
    }
    public void CloseRoom()
    {
        if (IsLocalPlayerRoomOwner())
        {
            photonGameClient.CurrentRoom.IsOpen = false;
            photonGameClient.CurrentRoom.IsVisible = false;
        }
    }
    /// <summary>
    /// Zwraca bool=>true mowi o gotowosci
    /// </summary>
    /// <returns></returns>
    public bool IsLocalPlayerReadyToPlay()
    {
        bool isLocalPlayerReady = false;

        if (IsConnectedAndInRoom)
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;
            string localPlayerKey = playerReadyKey + photonGameClient.LocalPlayer.ID;
            if (roomProperties.ContainsKey(localPlayerKey))
                isLocalPlayerReady = (bool)roomProperties[localPlayerKey];
        }
        return isLocalPlayerReady;
    }

    /// <summary>
    /// Jestem gotowy do gry jak wszyscy gracze beda gotowi to rozpocznie sie gra
    /// </summary>
    /// <returns></returns>
    public bool SetLocalPlayerReadyToPlay()
    {
        bool status = setLocalPlayerReadyToPlayStatus(true);
        if (status)
        {
            // When this ready flag completes the set and the owner is another player who is
            // inactive, the owner gets a push notification that the game can be started.
            if(CanGameBeStarted() && !IsLocalPlayerRoomOwner())
            {
                int actorNumber = GetRoomOwnerActorID();
                if(!getMultiplayerPlayerInfoFromActorNumber(actorNumber).IsActive)
                {
                    sendNotificationToPlayerInRoom(actorNumber, this.photonGameClient.CurrentRoom.Name, PushNotificationType.GameCanBeStarted);
                }
            }
        }
        return status;
    }

    /// <summary>
    /// Nie jestem gotowy pieniaczu!
    /// </summary>
    /// <returns></returns>
    public bool SetLocalPlayerNotReadyToPlay()
    {
        return setLocalPlayerReadyToPlayStatus(false);
    }

    /// <summary>
    /// Sprawdza czy lokalny gracz jest na turze
    /// </summary>
    /// <returns></returns>
    public bool IsLocalPlayerTurn()
    {
        return IsPlayerTurn(photonGameClient.LocalPlayer.ID);
    }
    /// <summary>
    ///  Podajesz actorID, wiec i takie mozesz sprawdzac!
    /// </summary>
    /// <param name="actorID"></param>
    /// <returns></returns>
    public bool IsPlayerTurn(int actorID)
    {
        // Compares the stored turn actor number with the given one; a room without a turn key yet
        // reports that it is nobody's turn.
        bool turn = false;
        if (IsConnectedAndInRoom)
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;
            if (roomProperties.ContainsKey(ActorNumberTurnKey))
                turn = ((int)roomProperties[ActorNumberTurnKey] == actorID);
        }
        return turn;
    }

    /// <summary>
    /// Untimed games never report the limit; in a timed game a timer that was never started, still
    /// at 0, already counts as reached.
    /// </summary>
    public bool IsTurnTimeLimitReached()
    {
        bool end = false;
        if (IsSyncGame())
        {
            end = remainingTurnTime <= 0;
        }
        return end;
    }

    public bool IsPlayerWithGivenGameIdLocal(int inGameId)
    {
        return GetLocalPlayerInGameId() == inGameId;
    }
    /// <summary>
    /// Looks the player up by in-game index; an unknown index yields the default struct, whose
    /// IsActive is false.
    /// </summary>
    public bool IsPlayerWithGivenGameIdOnLine(int inGameId)
    {
        bool online = false;
        if(IsConnectedAndInRoom)
        {
            online = GetMultiplayerPlayerInfoFromPlayerInGameId(inGameId).IsActive;
        }
        return online;
    }
    /// <summary>
    /// -1 outside a room or before StartGame has stored the in-game indices.
    /// </summary>
    public int GetLocalPlayerInGameId()
    {
        int localPlayerInGameId = -1;
        if (IsConnectedAndInRoom)
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;
            string inRoomKey = playerInGameIdKey + photonGameClient.LocalPlayer.ID;
            if (roomProperties.ContainsKey(inRoomKey))
                localPlayerInGameId = (int)roomProperties[inRoomKey];
        }
        return localPlayerInGameId;
    }
    /// <summary>
    /// zwraca false jak nie ma wszystkich graczow
    /// </summary>
    /// <returns></returns>
    public List<bool> GetPlayersReadyList()
    {
        // One entry per player, in ascending actor order; a player with no ready key counts as not
        // ready. Outside a room the list is empty.
        List<Player> players = getPlayersInRoomList();
        List<bool> playersReadyList = new List<bool>();
        if (players.Count > 0)
        {
            Hashtable gameProperties = photonGameClient.CurrentRoom.CustomProperties;
            for (int i = 0; i < players.Count; i++)
            {
                bool isPlayerReady = gameProperties.ContainsKey(playerReadyKey + players[i].ID);
                if (isPlayerReady)
                    isPlayerReady = (bool)gameProperties[playerReadyKey + players[i].ID];

                playersReadyList.Add(isPlayerReady);
            }
        }
        return playersReadyList;
    }

    /// <summary>
    /// Builds info for every listed player from actor data and room properties, in the order of
    /// getPlayersInRoomList; outside a room the list is empty.
    /// </summary>
    public List<MultiplayerPlayerInfo> GetMultiplayerPlayersInfoList()
    {
        List<Player> players = getPlayersInRoomList();

        List<MultiplayerPlayerInfo> playersInfoList = new List<MultiplayerPlayerInfo>();

        for (int i = 0; i < players.Count; i++)
        {
            MultiplayerPlayerInfo mpInfo = getMultiplayerPlayerInfoFromPlayer(players[i], photonGameClient.CurrentRoom);
            playersInfoList.Add(mpInfo);
        }

        return playersInfoList;
    }
    public MultiplayerPlayerInfo GetMultiplayerPlayerInfoOfLocalPlayer()
    {
        MultiplayerPlayerInfo info = new MultiplayerPlayerInfo();
        if (IsConnectedAndInRoom)
        {
            info = getMultiplayerPlayerInfoFromPlayer(photonGameClient.LocalPlayer, photonGameClient.CurrentRoom);
        }
        return info;
    }

    /// <summary>
    /// Counts players not flagged inactive; players who left while keeping their slot are still
    /// listed but not counted here.
    /// </summary>
    public int GetNumberOfActivePlayersInRoom()
    {
        int numberOfActivePlayers = 0;
        List<MultiplayerPlayerInfo> playersInfo = Instance.GetMultiplayerPlayersInfoList();
        for (int i = 0; i < playersInfo.Count; i++)
        {
            if (playersInfo[i].IsActive)
            {
                numberOfActivePlayers++;
            }
        }
        return numberOfActivePlayers;
    }

    /// <summary>
    /// -1 when the actor is not in the room's player table or has no stored in-game index yet.
    /// </summary>
    public int GetPlayerInGameIdFromActorNumber(int actorNumber)
    {
        int playerInGameId = -1;
        if (IsConnectedAndInRoom)
        {
            if (photonGameClient.CurrentRoom.Players.ContainsKey(actorNumber))
            {
                Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;
                string inRoomKey = playerInGameIdKey + actorNumber;
                if (roomProperties.ContainsKey(inRoomKey))
                    playerInGameId = (int)roomProperties[inRoomKey];

            }
        }
        return playerInGameId;
    }
    /// <summary>
    /// Scans all players and keeps the last match if more than one has the index; -1 means no
    /// match.
    /// </summary>
    public int GetActorNumberFromPlayerInGameId(int playerInGameId)
    {
        int actorNumber = -1;
        List<MultiplayerPlayerInfo> playersInfo = GetMultiplayerPlayersInfoList();
        for (int i = 0; i < playersInfo.Count; i++)
        {
            if (playersInfo[i].PlayerInGameID == playerInGameId)
            {
                actorNumber = playersInfo[i].ActorNumber;
            }
        }
        return actorNumber;
    }
    /// <summary>
    /// With no match the result is a default struct: ActorNumber 0, PlayerInGameID 0, IsActive
    /// false and a null Nickname.
    /// </summary>
    public MultiplayerPlayerInfo GetMultiplayerPlayerInfoFromPlayerInGameId(int playerInGameId)
    {
        MultiplayerPlayerInfo playerInfo = new MultiplayerPlayerInfo();
        List<MultiplayerPlayerInfo> playersInfo = GetMultiplayerPlayersInfoList();
        for (int i = 0; i < playersInfo.Count; i++)
        {
            if (playersInfo[i].PlayerInGameID == playerInGameId)
            {
                playerInfo = playersInfo[i];
            }
        }
        return playerInfo;
    }

    /// <summary>
    /// Only the owner may start, on top of the shared start conditions in CanGameBeStarted.
    /// </summary>
    public bool CanGameBeStartedByLocalPlayer()
    {
        bool start = false;
        if (IsLocalPlayerRoomOwner())
        {
            start = CanGameBeStarted();
        }
        return start;
    }

    /// <summary>
    /// A start needs a room whose game has not started, 2 to 5 players by PlayerCount, and every
    /// listed player ready. Example: 3 players with ready flags true, true, false fail the last
    /// check.
    /// </summary>
    public bool CanGameBeStarted()
    {
        bool start = false;
        if (IsConnectedAndInRoom && !IsGameStarted())
        {
            if (2 <= photonGameClient.CurrentRoom.PlayerCount && photonGameClient.CurrentRoom.PlayerCount <= 5)
            {
                start = AreAllPlayersReadyToPlay();  
            }
        }
        return start;
    }
    public int GetAmountOfPlayerInRoom()
    {
        int amount = 0;
        if(IsConnectedAndInRoom)
        {
            amount = photonGameClient.CurrentRoom.PlayerCount;
        }
        return amount;
    }
    /// <summary>
    /// An empty ready list, for instance outside a room, gives false rather than true.
    /// </summary>
    public bool AreAllPlayersReadyToPlay ()
    {
        bool allPlayersReady = false;
        List<bool> playersReadyList = GetPlayersReadyList();

        if (playersReadyList.Count > 0)
        {
            allPlayersReady = true;
            for (int i = 0; i < playersReadyList.Count; i++)
            {
                if (!playersReadyList[i])
                {
                    allPlayersReady = false;
                    break;
                }
            }
        }

        return allPlayersReady;
    }
    /// <summary>
    /// Owner-only start. It gives any colorless player the first free color, writes color slots,
    /// clears restart requests, optionally shuffles the order, stores each actor's in-game index as
    /// its position in that order and copies the room options into NewGameData. If the property
    /// write is sent, the room is closed and the game scene loaded; the callback then saves the
    /// first state, announces the start to the others and notifies inactive players, or reopens the
    /// room when saving fails.
    /// </summary>
    public bool StartGame(bool randomOrder = true)
    {
        bool started = false;
        if (CanGameBeStartedByLocalPlayer())
        {
            NewGameData.Instance.MultiplayerGame = true;
            List<MultiplayerPlayerInfo> players = GetMultiplayerPlayersInfoList();
            Hashtable roomProperties = new Hashtable();

            List<NewGameData.PlayerData> playersData = new List<NewGameData.PlayerData>();

            NewGameData.PlayerData player;

            for (int i = 0; i < players.Count; i++)
            {
                player = new NewGameData.PlayerData();
                player.PlayerName = players[i].Nickname;
                player.PlayerColor = players[i].PlayerColor;
                player.PlayerType = PlayerType.Human;

                // The color taken here is written back into the local players list, so the next
                // colorless player sees it as used. Example: two players without colors and
                // nothing taken get indices 0 and then 1. The struct is copied, changed and stored
                // back because the list returns its elements by value.
                if (player.PlayerColor == PlayerColor.NoColor)
                {
                    player.PlayerColor = getFirstUntakenPawnColor(players);
                    MultiplayerPlayerInfo replacerPlayerInfo = players[i];
                    replacerPlayerInfo.PlayerColor = player.PlayerColor;
                    players[i] = replacerPlayerInfo;
                }

                playersData.Add(player);
                // The color slot's value is the owning actor number, the same form
                // getMultiplayerPlayerInfoFromPlayer reads colors back from.
                roomProperties[playerColorKey + PlayerInfo.GetIndexFromPlayerColor(player.PlayerColor)] = players[i].ActorNumber;
                roomProperties[ActorRequestedRestart + players[i].ActorNumber] = false;
            }

            NewGameData newGameData = NewGameData.Instance;

            newGameData.PlayersData = playersData;

            if (randomOrder)
                newGameData.ShufflePlayersData();

            // Colors are unique per player, so matching by color maps each actor to its index in
            // the possibly shuffled order. Example: if the shuffle puts the player holding the
            // second color first, that actor's in-game index is 0.
            for (int i = 0; i < players.Count; i++)
            {
                for (int j = 0; j < newGameData.PlayersData.Count; j++)
                {
                    if (players[i].PlayerColor == newGameData.PlayersData[j].PlayerColor)
                    {
                        roomProperties[playerInGameIdKey + players[i].ActorNumber] = j;
                    }
                }
            }

            // Only the first map number is used, and it is 0 when the room has no map option.
            newGameData.MapNumber = GetMapsNumbersOfCurrentGame()[0];
            newGameData.GoodTokens = HasCurrentRoomGoodTokensOn();
            newGameData.ThreeGamesSet = HasCurrentRoomThreeGamesSetOn();
            newGameData.MountainsExpansionRules = HasCurrentRoomMountainsOn();
            // The room is closed and the scene loaded only after the property write was sent;
            // otherwise nothing else happens and the room stays as it was.
            started = photonGameClient.OpSetCustomPropertiesOfRoom(roomProperties, null, sendToWebhookFlag);
            if (started)
            {
                CloseRoom();

                UnityAction playerHasLoadedNewGameAction = () =>
                {  
                    started = SaveGameRemote();
                    if (started)
                    { 
                        // Pumps the client once between the save and the start event, so the save
                        // is dispatched in an earlier service pass than GameStarts.
                        GameClientService();

                        RaiseEventOptions raiseEventOptions = RaiseEventOptions.Default;

                        raiseEventOptions.Flags = sendToWebhookFlag;
                        raiseEventOptions.Receivers = ReceiverGroup.Others;

                        started = photonGameClient.OpRaiseEvent(CustomGameEventCode.GameStarts, null, true, raiseEventOptions);

                        List<MultiplayerPlayerInfo> playersInfo = GetMultiplayerPlayersInfoList();
                        for (int i = 0; i < playersInfo.Count; i++)
                        {
                            if (!playersInfo[i].IsActive)
                            {
                                sendNotificationToPlayerInRoom(playersInfo[i].ActorNumber, photonGameClient.CurrentRoom.Name, PushNotificationType.StartGame);
                            }
                        }
                    }
                    else
                    {
                        OpenRoom();
                    }
                };

                SceneLoader.Instance.LoadNewGame(newGameData, playerHasLoadedNewGameAction);
            }
        }
        // After a start the room-wide restart flag is turned off again.
        if (started)
        {
            clearRestartGameFlag();
        }
        return started;
    }
    /// <summary>
    /// Loads the room's synchronized turn time into the countdown; an untimed room leaves the
    /// countdown unchanged and returns false. The timestamp is reset in both cases, so the first
    /// tick only counts time from here.
    /// </summary>
    public bool StartTurnTimer()
    {
        bool timeSet = false;
        if (IsGameStarted())
        {
            Hashtable roomProperties = photonGameClient.CurrentRoom.CustomProperties;
            float time = 0f;
            if (roomProperties.ContainsKey(RoomOptionsSyncTurnTime))
            {
                time = (float)roomProperties[RoomOptionsSyncTurnTime];
            }
            if (time > 0)
            {
                remainingTurnTime = time;
                timeSet = true;
            }

            lastTimeStamp = GlobalConsts.NowTimeInMilliseconds;
        }
        return timeSet;
    }

    /// <summary>
    /// This cast maps color index i to enum value i + 1. Example: with slots 1 and 3 taken, indices
    /// 0, 2 and 4 are free and returned as (PlayerColor)1, 3 and 5.
    /// </summary>
    public List<PlayerColor> GetUntakenPlayerColorsList(List<MultiplayerPlayerInfo> players = null)
    {
        if (players == null)
            players = GetMultiplayerPlayersInfoList();

        bool[] usageOFArray = getUseOfColorsArray(players);
        List<PlayerColor> untakenColors = new List<PlayerColor>();

        for (int i = 0; i < usageOFArray.Length; i++)
        {
            if (!usageOFArray[i])
                untakenColors.Add((PlayerColor)(i+1));
        }

        return untakenColors;
    }

    /// <summary>
    /// The inverse of getUseOfColorsArray: five flags where true means the color is free; a null
    /// list falls back to the current room's players.
    /// </summary>
    public bool[] GetAvailablePlayerColorsFlagsArray(List<MultiplayerPlayerInfo> players = null)
    {
        bool[] usageOFArray = getUseOfColorsArray(players);
        bool[] availableFlagsArray = new bool[usageOFArray.Length];
        for (int i = 0; i < usageOFArray.Length; i++)
        {
            availableFlagsArray[i] = !usageOFArray[i];
        }
        return availableFlagsArray;
    }

    /// <summary>
    /// A ready player can't change color. The swap is one conditional room update: the chosen slot
    /// gets the local actor number and the slot held before gets 0, and the server applies it only
    /// while the chosen slot still reads 0, so two players racing for one color can't both get it.
    /// Example: holding index 2 and choosing 0 sends slot 0 = own actor and slot 2 = 0, expecting
    /// slot 0 = 0.
    /// </summary>
    public bool TakePlayerColorForLocalPlayer(PlayerColor pawnColor)
    {
        bool taken = false;
        if (!IsLocalPlayerReadyToPlay())
        {
            if (IsConnectedAndInRoom && pawnColor != PlayerColor.NoColor)
            {
                bool[] usageOfArray = getUseOfColorsArray(GetMultiplayerPlayersInfoList());
                int pawnColorIndex = PlayerInfo.GetIndexFromPlayerColor(pawnColor);
                // A color that already looks taken locally is rejected before any request is sent.
                if (!usageOfArray[pawnColorIndex])
                {
                    MultiplayerPlayerInfo localPlayerInfo = GetMultiplayerPlayerInfoOfLocalPlayer();

                    Hashtable expectedRoomProperties = new Hashtable();
                    expectedRoomProperties[playerColorKey + pawnColorIndex] = photonGameClient.LocalPlayer.ID;
                    expectedRoomProperties[playerColorKey + PlayerInfo.GetIndexFromPlayerColor(localPlayerInfo.PlayerColor)] = 0;

                    Hashtable newRoomProperties = new Hashtable();
                    newRoomProperties[playerColorKey + pawnColorIndex] = 0;

                    taken = photonGameClient.OpSetCustomPropertiesOfRoom(expectedRoomProperties, newRoomProperties, sendToWebhookFlag);
                }
            }
        }
        return taken;
    }

    public int[] GetMapsNumbersOfCurrentGame()
    {
        // Always a one-element array; element 0 stays 0 when not in a room or when the room has no
        // map option.
        int[] mapsNumbers = new int[1];

        if (IsConnectedAndInRoom)
        {
            if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsMapNumberKey))
            {
                mapsNumbers[0] = (int)photonGameClient.CurrentRoom.CustomProperties[RoomOptionsMapNumberKey];
            }
        }
        return mapsNumbers;
    }
    
    /// <summary>
    /// Each option getter returns false when not in a room or when the option key is missing.
    /// </summary>
    public bool HasCurrentRoomGoodTokensOn()
    {
        bool goodTokens = false;
        if (IsConnectedAndInRoom)
        {
            if(photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsGoodTokensKey))
            {
                goodTokens = (bool) photonGameClient.CurrentRoom.CustomProperties[RoomOptionsGoodTokensKey];
            }
        }
        return goodTokens;
    }
    public bool HasCurrentRoomThreeGamesSetOn()
    {
        bool threeGameSet = false;
        if (IsConnectedAndInRoom)
        {
            if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsThreeGamesSetKey))
            {
                threeGameSet = (bool)photonGameClient.CurrentRoom.CustomProperties[RoomOptionsThreeGamesSetKey];
            }
        }
        return threeGameSet;
    }
    public bool HasCurrentRoomMountainsOn()
    {
        bool mountainsExpansion = false;
        if (IsConnectedAndInRoom)
        {
            if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsMountainsExpansionKey))
            {
                mountainsExpansion = (bool)photonGameClient.CurrentRoom.CustomProperties[RoomOptionsMountainsExpansionKey];
            }
        }
        return mountainsExpansion;
    }
    /// <summary>
    /// Null when no display name is set, while the password getter returns an empty string in the
    /// same case.
    /// </summary>
    public string GetDisplayNameOfCurrentGame()
    {
        string gameName = null;
        if(IsConnectedAndInRoom)
        {
            if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsDisplayNameKey))
                gameName = (string)photonGameClient.CurrentRoom.CustomProperties[RoomOptionsDisplayNameKey];
        }
        return gameName;
    }

    public string GetPasswordOfCurrentGame()
    {
        string password = string.Empty;
        if(IsConnectedAndInRoom)
        {
            if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsPasswordKey))
                password = (string)photonGameClient.CurrentRoom.CustomProperties[RoomOptionsPasswordKey];
        }
        return password;
    }

    /// <summary>
    /// roomName może być nullem
    /// </summary>
    /// <param name="roomName"></param>
    /// <param name="password"></param>
    /// <returns></returns>
    public bool CreateRoom(string roomName, int mapNumber, bool goodTokens, bool threeGamesSet, bool mountains, float syncTurnTime, string password = null )
    {
        bool went = false;
        // Creation needs a connection and no current room; the bool only says the create request
        // was sent, and OnJoinToRoom or OnJoinToRoomFailed reports the outcome.
        if (IsConnected && photonGameClient.CurrentRoom == null)
        {
            RoomOptions roomOptions = new RoomOptions();

            roomOptions.CheckUserOnJoin = true;
            roomOptions.PublishUserId = true;

            // An empty room is kept for 60 000 ms, and a player who leaves as inactive keeps their
            // slot for the longest time an int can hold, which the rejoin path in JoinToRoom
            // depends on.
            roomOptions.EmptyRoomTtl = 60 * 1000;
            roomOptions.PlayerTtl = int.MaxValue;

            roomOptions.MaxPlayers = 5;
            
            Hashtable roomOptionProperties = new Hashtable();

            roomOptionProperties[RoomOptionsDisplayNameKey] = roomName;

            roomOptionProperties[RoomOptionsMapNumberKey] = mapNumber;
            roomOptionProperties[RoomOptionsGoodTokensKey] = goodTokens;
            roomOptionProperties[RoomOptionsThreeGamesSetKey] = threeGamesSet;
            roomOptionProperties[RoomOptionsMountainsExpansionKey] = mountains;
            roomOptionProperties[RoomOptionsSyncTurnTime] = syncTurnTime;

            // All five color slots start at 0, meaning free, so later conditional color updates
            // have a value to compare against.
            for (int i = 0; i < 5; i++)
            {
                roomOptionProperties[playerColorKey + i] = 0;
            }
            // The password is published to the lobby only when set, so rooms without one list six
            // properties and rooms with one list seven; OnJoinToRoom rebuilds the same list.
            if (!string.IsNullOrEmpty(password))
            {
                roomOptionProperties[RoomOptionsPasswordKey] = password;
                roomOptions.CustomRoomPropertiesForLobby = new string[] { RoomOptionsPasswordKey,
                                                                 RoomOptionsDisplayNameKey,
                                                                 RoomOptionsMapNumberKey,
                                                                 RoomOptionsGoodTokensKey,
                                                                 RoomOptionsThreeGamesSetKey,
                                                                 RoomOptionsMountainsExpansionKey,
                                                                 RoomOptionsSyncTurnTime };
            }
            else
            {
                roomOptions.CustomRoomPropertiesForLobby = new string[] { RoomOptionsDisplayNameKey,
                                                                 RoomOptionsMapNumberKey,
                                                                 RoomOptionsGoodTokensKey,
                                                                 RoomOptionsThreeGamesSetKey,
                                                                 RoomOptionsMountainsExpansionKey,
                                                                 RoomOptionsSyncTurnTime
                                                                 };
            }

            roomOptions.CustomRoomProperties = roomOptionProperties;

            // The room name is the authenticated user id, an underscore and the local time
            // formatted as yyyyMMddHHmmss.
            string roomId = string.Format ("{0}_{1}", photonGameClient.AuthValues.UserId,  DateTime.Now.ToString("yyyyMMddHHmmss"));
            went = photonGameClient.OpCreateRoom (roomId, roomOptions, null);

        }
        return went;
    }
    public bool JoinToRoom(string roomId)
    {
        bool went = false;
        if (IsLocalClientAbleToJoinRoom)
        {
            // A room found in the saved-games list with a non-zero MyPlayerId is rejoined into
            // that actor slot; any other room is a fresh join. An empty id, or a client not ready
            // to join, returns false.
            if(!string.IsNullOrEmpty(roomId))
            {
                int actorId = 0;
                for (int i = 0; i < photonGameClient.SavedGames.Count; i++)
                {
                    if(roomId.Equals(photonGameClient.SavedGames[i].RoomName))
                    {
                        actorId = photonGameClient.SavedGames[i].MyPlayerId;
                        break;
                    }
                }
                if (actorId == 0)
                {
                    went = photonGameClient.OpJoinRoom(roomId);
                }
                else
                {
                    went = photonGameClient.OpReJoinRoom(roomId);
                }
            }
        }
        return went;
    }

    /// <summary>
    /// Abandom wyjscie z pokoju i skasowanie czyli wszystkie dane ktore przechowywalismy
    /// </summary>
    /// <param name="abandonRoom"></param>
    /// <returns></returns>
    public bool LeaveRoom(bool abandonRoom = false)
    {
        bool went = false;
        if(IsConnectedAndInRoom)
        {
            // Abandoning before the start first clears the local ready flag and frees the held
            // color, so the others see both released. OpLeaveRoom gets !abandonRoom: a plain leave
            // keeps the player as inactive, while abandoning removes them.
            if(!IsGameStarted() && abandonRoom)
            {
                setLocalPlayerReadyToPlayStatus(false);
                freePawnColorOfLocalPlayer();
            }
            went = photonGameClient.OpLeaveRoom(!abandonRoom);
        }
        // OnLeaved is raised even when no leave request was made because the client was not in a
        // room.
        if(OnLeaved != null)
        {
            OnLeaved();
        }
        return went;
    }

    /// <summary>
    /// Searches the merged list from GetOpenRoomsList; null when no room name matches.
    /// </summary>
    public RoomGameInfo GetOpenRoomDetails(string roomID)
    {
        RoomGameInfo details = null;
        List<RoomGameInfo> openRooms = GetOpenRoomsList();
        for(int i = 0; i < openRooms.Count;i++)
        {
            if(openRooms[i].RoomName.Equals(roomID))
            {
                details = openRooms[i];
                break;
            }
        }
        return details;
    }
    public RoomGameInfo GetSavedRoomDetails(string roomID)
    {
        RoomGameInfo details = null;
        List<RoomGameInfo> savedGames = GetSavedGamesInfo();
        for (int i = 0; i < savedGames.Count; i++)
        {
            if (savedGames[i].RoomName.Equals(roomID))
            {
                details = savedGames[i];
                break;
            }
        }
        return details;
    }
    /// <summary>
    /// Filters the merged list by a case-sensitive substring of the display name, walking backwards
    /// so RemoveAt doesn't skip entries.
    /// </summary>
    public List<RoomGameInfo> GetOpenRoomsList(string name)
    {
        List<RoomGameInfo> openRooms = GetOpenRoomsList();
        for (int i = openRooms.Count - 1; i >= 0; i--)
        {
            if (!openRooms[i].DisplayRoomName.Contains(name))
            {
                openRooms.RemoveAt(i);
            }
        }
        return openRooms;
    }
    /// <summary>
    /// Merges live lobby rooms with open games stored on the server. A lobby room that is also a
    /// saved game is returned as that saved entry, updated with the live player count and marked
    /// online; otherwise a new entry is built from the lobby info. Stored open games matching a
    /// lobby room are dropped as duplicates, and the rest are added unless a max player count is
    /// set and reached. It writes into the client's own saved-game entries.
    /// </summary>
    public List<RoomGameInfo> GetOpenRoomsList()
    {
        List<RoomInfo> photonRooms = getOpenRoomsInfoList();
        List<RoomGameInfo> openSavedGames = new List<RoomGameInfo>(photonGameClient.OpenSavedGames);
        List<RoomGameInfo> openGames = new List<RoomGameInfo>();
        Debug.Log("Open Photon Rooms: " + photonRooms.Count + " Open Rooms saved on playfab: " + openSavedGames.Count);
        for (int i = 0; i < photonRooms.Count; i++)
        {
            bool roomAdded = false;
            for (int j = 0; j < photonGameClient.SavedGames.Count; j++)
            {
                if (string.Equals(photonGameClient.SavedGames[j].RoomName, photonRooms[i].Name))
                {
                    photonGameClient.SavedGames[j].PlayersCount = photonRooms[i].PlayerCount;
                    photonGameClient.SavedGames[j].RoomIsOnline = true;
                    openGames.Add(photonGameClient.SavedGames[j]);
                    roomAdded = true;
                    break;
                }
            }
            for (int j = openSavedGames.Count - 1; j >= 0; j--)
            {
                if (string.Equals(openSavedGames[j].RoomName, photonRooms[i].Name))
                {
                    openSavedGames.RemoveAt(j);
                }
            }
            if (!roomAdded)
            {
                RoomGameInfo newOpenGame = new RoomGameInfo();
                newOpenGame.SetupFromPhotonRoomInfo(photonRooms[i], true);
                openGames.Add(newOpenGame);
            }
        }
        for (int i = 0; i < openSavedGames.Count; i++)
        {
            if(openSavedGames[i].MaxPlayers > 0 && openSavedGames[i].MaxPlayers <= openSavedGames[i].PlayersCount)
            {
                continue;
            }
            openGames.Add(openSavedGames[i]);
        }
        return openGames;
    }

    /// <summary>
    /// Sent to all receivers including the sender, so the local message also comes back through
    /// roomChatMessageArrived and shows up like everyone else's.
    /// </summary>
    public bool SendRoomChatMessage(string message)
    {
        bool sended = false;
        if(IsConnectedAndInRoom)
        {
            RaiseEventOptions options = RaiseEventOptions.Default;
            options.Receivers = ReceiverGroup.All;
            sended = photonGameClient.OpRaiseEvent(CustomGameEventCode.ChatMsg, message, true, options);
        }
        return sended;
    }
    /// <summary>
    /// Adds sender details from the stored actor numbers; an actor no longer in the room yields
    /// default info, shown as not local with the default color value.
    /// </summary>
    public bool GetRoomChatHistory(out List<ChatMessageInfo> messagesInfo)
    {
        bool getted = false;
        messagesInfo = new List<ChatMessageInfo>();
        List<int> actorsNumbers;
        if (IsConnectedAndInRoom && getRoomChatHistory(out actorsNumbers, out messagesInfo))
        {
            for (int i = 0; i < actorsNumbers.Count; i++)
            {
                MultiplayerPlayerInfo mpInfo = getMultiplayerPlayerInfoFromActorNumber(actorsNumbers[i]);
                messagesInfo[i].IsSenderLocal = mpInfo.IsLocal;
                messagesInfo[i].SenderColor = mpInfo.PlayerColor;
            }
            getted = true;
        }
        return getted;
    }
    /// <summary>
    /// True whenever a chat client exists, even if its history is empty.
    /// </summary>
    public bool GetGlobalChatHistory(out List<ChatMessageInfo> messagesInfo)
    {
        bool getted = false;
        messagesInfo = new List<ChatMessageInfo>();
        ChatMessageInfo[] infos;
        if (photonChatClient != null)
        {
            getted = true;
            photonChatClient.GetGlobalChatHistory(out infos);
            for (int i = 0; i < infos.Length; i++)
            {
                messagesInfo.Add(infos[i]);
            }
        }
        return getted;
    }

    /// <summary>
    /// Read from the local actor's own properties, not the room's; 0 when unset or not in a room.
    /// </summary>
    public long GetRoomChatLastSeenMessageByLocalPlayerTimestamp()
    {
        long messageTimestamp = 0;
        if(IsConnectedAndInRoom)
        {
            Hashtable properties = photonGameClient.LocalPlayer.CustomProperties;
            if(properties.ContainsKey(chatLastSeenMessageInRoomKey))
            {
                messageTimestamp = (long)properties[chatLastSeenMessageInRoomKey];
            }
            
        }
        return messageTimestamp;
    }

    public bool SendMessageToGlobalChat(string message)
    {
        bool sended = false;
        if (photonChatClient != null)
        {
            sended = photonChatClient.SendMessageToGlobalChat(message);
        }
        return sended;
    }

    /// <summary>
    /// Stored per actor, so each player keeps their own last-seen mark in the same room.
    /// </summary>
    public bool SetRoomChatLastSeenMessageByLocalPlayerTimestamp(long timestamp)
    {
        bool setted = false;
        if(IsConnectedAndInRoom)
        {
            Hashtable expectedRoomProperties = new Hashtable();
            expectedRoomProperties[chatLastSeenMessageInRoomKey] = timestamp;

            setted = photonGameClient.OpSetPropertiesOfActor(photonGameClient.LocalPlayer.ID, expectedRoomProperties);
        }
        return setted;
    }
    /// <summary>
    /// Every move method saves the full state first and then notifies the others; nothing is sent
    /// if the save fails.
    /// </summary>
    public bool Bid(int bidValue)
    {
        return saveGameAndSendMessageToOtherPlayersAboutMove(CustomGameEventCode.MoveBid, bidValue);
    }

    /// <summary>
    /// Only the Photon master client can end the bidding or mark another player as surrendered;
    /// this uses IsMasterClient, not the lowest-actor owner rule.
    /// </summary>
    public bool EndBid(int winBidPlayerIndex)
    {
        bool sended = false;
        if (IsLocalPlayerTemporaryOrNormalMasterClient())
        {
            sended = saveGameAndSendMessageToOtherPlayersAboutMove(CustomGameEventCode.EndBid, winBidPlayerIndex);
        }
        return sended;
    }
    /// <summary>
    /// The turn check reads the stored turn actor at call time, which is the state before
    /// SaveGameRemote writes the new turn.
    /// </summary>
    public bool SelectFirstPlayer(int selectedPlayerID)
    {
        bool sended = false;
        if (IsLocalPlayerTurn())
        {
            sended = saveGameAndSendMessageToOtherPlayersAboutMove(CustomGameEventCode.SelectFirstPlayer, selectedPlayerID);
        }      
        return sended;
    }

    public bool SendPlayerTurnInfo(ComplexPlayerTurnInfo playerTurnInfo)
    {
        bool sended = false;
        if (IsLocalPlayerTurn())
        {
            if (playerTurnInfo != null)
            {
                // The turn travels as text produced by GameDataManager and is parsed back by
                // otherPlayerHasCompleteTurn.
                sended = saveGameAndSendMessageToOtherPlayersAboutMove(CustomGameEventCode.MoveCompleteTurn, GameDataManager.ConvertPlayerTurnInfoToFormatedString(playerTurnInfo));
            }
        }
        return sended;
    }
    /// <summary>
    /// Surrender carries the surrendering player's in-game index as data, and
    /// otherPlayerSurrendered passes it on unchanged.
    /// </summary>
    public bool MarkLocalPlayerAsSurrendered()
    {
        bool sended = false;
        if(IsConnectedAndInRoom)
        {
            int localPlayerID = GetLocalPlayerInGameId();
            sended = saveGameAndSendMessageToOtherPlayersAboutMove(CustomGameEventCode.Surrender, localPlayerID);
        }
        return sended;
    }
    public bool MarkPlayerAsSurrendered(int playerInGameId)
    {
        bool sended = false;
        if(IsLocalPlayerTemporaryOrNormalMasterClient())
        {
            sended = saveGameAndSendMessageToOtherPlayersAboutMove(CustomGameEventCode.Surrender, playerInGameId);
        }
        return sended;
    }

    /// <summary>
    /// Shared by every move: SaveGameRemote runs first so the room already holds the new state,
    /// then the event goes only to the others unless sendEventToLocalActor asks for all. Returns
    /// false if either step fails.
    /// </summary>
    private bool saveGameAndSendMessageToOtherPlayersAboutMove(byte moveEventCode, object dataToSend, bool sendEventToLocalActor = false)
    {
        bool success = false;

        if (SaveGameRemote())
        {
            RaiseEventOptions raiseEventOptions = RaiseEventOptions.Default;
            if (sendEventToLocalActor)
            {
                raiseEventOptions.Receivers = ReceiverGroup.All;
            }
            else
            {
                raiseEventOptions.Receivers = ReceiverGroup.Others;
            }

            success = photonGameClient.OpRaiseEvent(moveEventCode, dataToSend, true, raiseEventOptions);
        }
        return success;
    }
    
    /// <summary>
    /// Writes playerReadyKey plus the local actor number, e.g. the key ending in 2 for local actor
    /// 2, with the shared webhook flag.
    /// </summary>
    private bool setLocalPlayerReadyToPlayStatus(bool status)
    {
        Debug.Log("Ustawienie statusu: " + status + " gracza o id " + photonGameClient.LocalPlayer.ID);
        bool statusSet = false;
        if (IsConnectedAndInRoom)
        {
            Hashtable expectedRoomPropertiesHashtable = new Hashtable();

            expectedRoomPropertiesHashtable[playerReadyKey + photonGameClient.LocalPlayer.ID] = status;

            statusSet = photonGameClient.OpSetCustomPropertiesOfRoom(expectedRoomPropertiesHashtable, null, sendToWebhookFlag);
        }
        return statusSet;
    }

    /// <summary>
    /// Walks actor numbers upward from 0 and collects each one present until the list is as long as
    /// the dictionary, which yields players sorted by actor number. Example: actors 1, 2 and 4 are
    /// found at indices 1, 2 and 4 and returned in that order. The owner rule depends on this
    /// order.
    /// </summary>
    private List<Player> getPlayersInRoomList()
    {
        List<Player> Players = new List<Player>();
        if (IsConnectedAndInRoom)
        {
            Dictionary<int, Player> playersDictionary = photonGameClient.CurrentRoom.Players;
            int index = 0;
            while (Players.Count < playersDictionary.Count)
            {
                Player p;
                if (playersDictionary.TryGetValue(index, out p))
                    Players.Add(p);
                index++;
            }
        }
        return Players;
    }
    public int getPlayersCount()
    {
        return getPlayersInRoomList().Count;
    }

    /// <summary>
    /// Default struct when the actor is not in the room's player table.
    /// </summary>
    private MultiplayerPlayerInfo getMultiplayerPlayerInfoFromActorNumber(int actorNr)
    {
        MultiplayerPlayerInfo info = new MultiplayerPlayerInfo();
        Player p; 
        if (photonGameClient.CurrentRoom.Players.TryGetValue(actorNr, out p))
        {
            info = getMultiplayerPlayerInfoFromPlayer(p, photonGameClient.CurrentRoom);
        }
        return info;
    }
    /// <summary>
    /// Ready flag and in-game index come from per-actor room keys, with false and -1 when missing;
    /// the color is the first of the five slots whose value equals this actor number, NoColor if
    /// none does.
    /// </summary>
    private static MultiplayerPlayerInfo getMultiplayerPlayerInfoFromPlayer(Player p, Room r)
    {
        MultiplayerPlayerInfo pInfo;

        Hashtable PlayerProperties = p.CustomProperties;

        pInfo.Nickname = p.NickName;
        pInfo.ActorNumber = p.ID;
        pInfo.IsLocal = p.IsLocal;
        pInfo.IsActive = !p.IsInactive;

        Hashtable gameProperties = r.CustomProperties;

        if (gameProperties.ContainsKey(playerReadyKey + p.ID))
            pInfo.Ready = (bool)gameProperties[playerReadyKey + p.ID];
        else
            pInfo.Ready = false;

        if (gameProperties.ContainsKey(playerInGameIdKey + p.ID))
            pInfo.PlayerInGameID = (int)gameProperties[playerInGameIdKey + p.ID];
        else
            pInfo.PlayerInGameID = -1;

        pInfo.PlayerColor = PlayerColor.NoColor;

        for (int i = 0; i < 5; i++)
        {
            if (gameProperties.ContainsKey(playerColorKey + i) && p.ID == (int)gameProperties[playerColorKey + i])
            {
                pInfo.PlayerColor = PlayerInfo.GetPlayerColorFromIndex(i);
                break;
            }
        }
        return pInfo;
    }

    /// <summary>
    /// Zwraca liste dostępnych pokojów do dołączenia
    /// </summary>
    /// <returns></returns>
    private List<RoomInfo> getOpenRoomsInfoList()
    {
        // Only open and visible lobby rooms, skipping full ones; a MaxPlayers of 0 is treated as
        // no limit.
        List<RoomInfo> openRooms = new List<RoomInfo>();
        if (IsConnected)
        {
            foreach (RoomInfo room in photonGameClient.RoomInfoList.Values)
            {
                if (room.IsOpen && room.IsVisible)
                {
                    if(room.MaxPlayers > 0 && room.MaxPlayers <= room.PlayerCount)
                    {
                        continue;
                    }
                    openRooms.Add(room);
                }
            }
        }
        return openRooms;
    }

    /// <summary>
    /// The WebRpc calls here send string dictionaries; results, where there are any, come back
    /// through the client's callbacks, such as the saved-games list events.
    /// </summary>
    public void deleteGameOnServer(string gameId)
    {
        if (IsConnected)
        {
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                { "GameId", gameId }
            };
            photonGameClient.OpWebRpc("DeleteGame", data);
        }
    }

    public void SetInformAboutNewsForLocalUserOnServer(bool informAboutNews)
    {
        if (IsConnected)
        {
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                {"EmailNewsEnabled", informAboutNews.ToString() }
            };
            photonGameClient.OpWebRpc("SetEmailNewsEnabled", data);
        }
    }

    private enum PushNotificationType { Turn, StartGame, EndGame, GameCanBeStarted};
    /// <summary>
    /// Asks the server to notify the given actor about this game; the enum value picks the
    /// notification name, and any value not listed falls back to the turn name.
    /// </summary>
    private void sendNotificationToPlayerInRoom(int actorNr, string gameId, PushNotificationType notificationType = PushNotificationType.Turn)
    {
        if (IsConnectedAndInRoom)
        {
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                { "GameId", gameId }
            };
            data.Add("ActorNr", actorNr.ToString());
            string notType = string.Empty;
            switch (notificationType)
            {
                case PushNotificationType.Turn:
                    notType = "TurnNotification";
                    break;
                case PushNotificationType.StartGame:
                    notType = "StartGameNotification";
                    break;
                case PushNotificationType.EndGame:
                    notType = "EndGameNotification";
                    break;
                case PushNotificationType.GameCanBeStarted:
                    notType = "GameCouldBeStartedNotification";
                    break;
                default:
                    notType = "TurnNotification";
                    break;
            }
            data.Add("NotType", notType);
            photonGameClient.OpWebRpc("SendNotif", data);
        }
    }
    private void getGameDetails(string gameId)
    {
        if (IsConnected)
        {
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                { "GameId", gameId }
            };
            photonGameClient.OpWebRpc("GetGameDetails", data);
        }
    }
    /// <summary>
    /// Clears the games-list flag on every state change, so a join waits for a fresh list. Reaching
    /// the master raises the login success event once per connection through wasDisconected.
    /// Joining the lobby sets the nickname from PlayFab, requests both saved-game lists and marks
    /// the session connected, which arms Update's drop check.
    /// </summary>
    private void OnStateChanged ( ClientState state )
    {
        gamesListRecivedAfterJoinedToLobby = false;
        switch ( state )
        {
            case ClientState.ConnectedToMaster:

                if(OnUserLoginOperationResultRecived != null && wasDisconected)
                {
                    OnUserLoginOperationResultRecived(this, true, string.Empty);
                }
                wasDisconected = false;
                break;
            case ClientState.JoinedLobby:
                photonGameClient.NickName = PlayFabIntegration.PlayFabIntegrationInstance.DisplayName;
                getSavedRoomsList();
                getOpenSavedRoomsList();
                connected = true;
                break;
            case ClientState.Joining:
                break;
            case ClientState.Joined:
                break;
            case ClientState.Disconnected:
                wasDisconected = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Public wrappers that request the lists again; true only means the request was sent.
    /// </summary>
    public bool RefreashSavedRoomsList()
    {
        return getSavedRoomsList();
    }
    public bool RefreashOpenSavedRoomsList()
    {
        return getOpenSavedRoomsList();
    }
    private bool getSavedRoomsList()
    {
        bool wentToList = false;
        if (IsConnected)
        {
            wentToList = photonGameClient.OpWebRpc("GetGameList");
        }
        return wentToList;
    }

    private bool getOpenSavedRoomsList()
    {
        bool wentToList = false;
        if(IsConnected)
        {
            wentToList = photonGameClient.OpWebRpc("GetOpenGameList");
        }
        return wentToList;
    }
    
    /// <summary>
    /// PlayFab's game token callback is the step that actually connects to Photon.
    /// </summary>
    private void OnAuthenticationTokenRecived ( object sender, string nickName, string userID, string token )
    {
        Connect ( nickName, userID, token );
    }

    /// <summary>
    /// A chat client is created only when none exists or the existing one is disconnected, which is
    /// then destroyed first. It gets two callbacks so it can archive messages and fetch history
    /// through this game client's WebRpc.
    /// </summary>
    private void OnPhotonChatAuthenticationTokenRecived ( object sender, string userID, string token )
    {
        if ( this.photonChatClient == null || !this.photonChatClient.IsConnected )
        {
            if(photonChatClient != null)
            {
                PhotonChatClient.DestoryPhotonChatClient(photonChatClient);
                photonChatClient = null;
            }
            this.photonChatClient = PhotonChatClient.CreatePhotonChatClient(userID, token, archieveGlobalChatMessageOnServer, getGlobalChatMessageHistoryFromServer);

            this.photonChatClient.OnGlobalChatMessagesArrived += globalChatMessagesArrived;
        }
    }

    private void OnPlayFabLoginProcessFailed (object sender, string errorMessage)
    {
        if(OnUserLoginOperationResultRecived != null)
        {
            OnUserLoginOperationResultRecived(this, false, errorMessage);
        }
    }

    private void OnPlayFabChatLoginProcessFailed (object sender, string errorMessage)
    {

    }

    /// <summary>
    /// Wywoluje sie w momencie gdy nie ma innternetu i odpalilismy gre (poza portem multiplayer poprzez forum )
    /// </summary>
    /// <param name="sender"></param>
    private void OnErrorEstablishingPhotonConnection(object sender)
    {
        // Reports failure only while wasDisconected is set, that is before a successful master
        // connection.
        if(wasDisconected && OnUserLoginOperationResultRecived != null)
        {
            OnUserLoginOperationResultRecived(this, false, "Exception occurred during connecting to photon server.");
        }
    }
    private void OnPlayFabSendAccountRecoveryEmailResultRecived (object sender, bool succes, string errorMessage)
    {
        if (OnSendAccountRecoveryEmailResultRecived != null)
        {
            OnSendAccountRecoveryEmailResultRecived(this, succes, errorMessage);
        }
    }

    /// <summary>
    /// Clears connected so Update won't report the same drop again, and disconnects chat as well.
    /// </summary>
    private void OnDisconnected ( object sender )
    {
        wasDisconected = true;
        connected = false;

        if ( photonChatClient != null && photonChatClient.IsConnected )
        {
            photonChatClient.DisconnectChat ();
        }
        if(OnUserDisconnected != null)
        {
            OnUserDisconnected(this);
        }
    }

    /// <summary>
    /// InitPhoton runs first, so a client exists even after OnApplicationQuit nulled it. Custom
    /// auth sends the user id as both the auth user and the username, plus the PlayFab token, and
    /// then connects to the fixed region.
    /// </summary>
    private void Connect ( string nickName, string userID, string token = null )
    {
        InitPhoton();

        if (!photonGameClient.IsConnected)
        {
            AuthenticationValues authValues = new AuthenticationValues(userID);
            authValues.AuthType = CustomAuthenticationType.Custom;
            authValues.AddAuthParameter("username", userID);
            authValues.AddAuthParameter("token", token);
            photonGameClient.AuthValues = authValues;

            photonGameClient.NickName = nickName;
            photonGameClient.ConnectToRegionMaster("us");
        }
    }
    /// <summary>
    /// Creates the client once and wires every callback this class handles, then creates the
    /// servicer that pumps it; repeated calls only fill in whichever of the two is null.
    /// </summary>
    void InitPhoton()
    {
        if (photonGameClient == null)
        {
            photonGameClient = new PhotonGameClient();

            photonGameClient.AppId = PhotonAppID;
            photonGameClient.AppVersion = MultiplayerAppVersion;
            photonGameClient.OnStateChangeAction += OnStateChanged;
            photonGameClient.OnSavedGamesListUpdate += OnSavedGamesListUpdate;
            photonGameClient.OnOpenSavedGamesListUpdate += OnOpenSavedGamesListUpdate;
            photonGameClient.OnJoinToRoom += OnJoinToRoom;
            photonGameClient.OnOtherPlayerJoinToRoom += OnOtherPlayerJoinToRoom;
            photonGameClient.OnJoinToRoomFailed += OnJoinToRoomFailed;
            photonGameClient.OnOtherPlayerLeaveRoom += OnOtherPlayerLeaveRoom;
            photonGameClient.OnOtherPlayerAbandonRoom += OnOtherPlayerAbandonRoom;
            photonGameClient.OnPropertiesUpdated += OnPropertiesUpdated;
            photonGameClient.OnCustomEvent += OnCustomEvent;
            photonGameClient.OnDisconnect += OnDisconnected;
            photonGameClient.OnErrorEstablishingPhotonConnection += OnErrorEstablishingPhotonConnection;
            photonGameClient.OnGlobalChatHistoryRecived += OnGlobalChatHistoryRecived;

            photonGameClient.NickName = PlayFabIntegration.PlayFabIntegrationInstance.DisplayName;


            // bad wifi parameters
            photonGameClient.loadBalancingPeer.QuickResendAttempts = 3;
            // Raises quick resend attempts and the sent-count allowance and turns on CRC checks
            // for the peer.
            photonGameClient.loadBalancingPeer.SentCountAllowance = 7;

            photonGameClient.loadBalancingPeer.CrcEnabled = true;
        }

        if (photonServicer == null)
        photonServicer = PhotonServicer.CreatePhotonServicer(GameClientService);
    }

    /// <summary>
    /// Pushes the current PlayFab display name to the local actor's name property, so a name
    /// changed since the room was saved shows up for the others.
    /// </summary>
    private void refreshNicknameOfLocalPlayerInRoom()
    {
        if (IsConnectedAndInRoom)
        {
            Hashtable expectedNickname = new Hashtable();
            expectedNickname[ActorProperties.PlayerName] = PlayFabIntegration.PlayFabIntegrationInstance.DisplayName;
            photonGameClient.OpSetPropertiesOfActor(photonGameClient.LocalPlayer.ID, expectedNickname);
        }
    }

    /// <summary>
    /// Sets the games-list flag that IsLocalClientAbleToJoinRoom waits for, then raises a copy of
    /// the saved list together with the merged open list.
    /// </summary>
    private void OnSavedGamesListUpdate(object sender, List<RoomGameInfo> savedGamesList)
    {
        Debug.Log("Saved games: " + savedGamesList.Count);
        for(int i = 0; i < savedGamesList.Count;i++)
        {
            Debug.Log(savedGamesList[i].ToStringFull());
        }
        List<RoomGameInfo> openRooms = GetOpenRoomsList();
        Debug.Log("Open games: " + openRooms.Count);
        gamesListRecivedAfterJoinedToLobby = true;
        if(OnGamesListRecived != null)
        {
            OnGamesListRecived(this, savedGamesList.GetRange(0, savedGamesList.Count), openRooms);
        }
    }
    /// <summary>
    /// Open saved games feed into GetOpenRoomsList, so the event is raised again with the refreshed
    /// merge.
    /// </summary>
    private void OnOpenSavedGamesListUpdate(object sender, List<RoomGameInfo> openSavedGamesList)
    {
        List<RoomGameInfo> openRooms = GetOpenRoomsList();
        if(OnGamesListRecived != null)
        {
            OnGamesListRecived(this, photonGameClient.SavedGames.GetRange(0, photonGameClient.SavedGames.Count), openRooms);
        }
    }
    /// <summary>
    /// A room whose game hasn't started publishes its lobby properties again, with the password
    /// only when the room has one; a started room is closed and hidden so no new player can join
    /// mid-game.
    /// </summary>
    private void OnJoinToRoom(object sender, EventData photonEvent)
    {
        Debug.Log("MultiplayerHelper - OnJoinToRoom");
        refreshNicknameOfLocalPlayerInRoom();
        if (!IsGameStarted())
        {
            string[] customRoomPropertiesPublishedInLobby;
            if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(RoomOptionsPasswordKey))
            {
                customRoomPropertiesPublishedInLobby = new string[] { RoomOptionsPasswordKey,
                                                                 RoomOptionsDisplayNameKey,
                                                                 RoomOptionsMapNumberKey,
                                                                 RoomOptionsGoodTokensKey,
                                                                 RoomOptionsThreeGamesSetKey,
                                                                 RoomOptionsMountainsExpansionKey,
                                                                 RoomOptionsSyncTurnTime};
            }
            else
            {
                customRoomPropertiesPublishedInLobby = new string[] { RoomOptionsDisplayNameKey,
                                                                 RoomOptionsMapNumberKey,
                                                                 RoomOptionsGoodTokensKey,
                                                                 RoomOptionsThreeGamesSetKey,
                                                                 RoomOptionsMountainsExpansionKey,
                                                                 RoomOptionsSyncTurnTime};
            }
            photonGameClient.CurrentRoom.SetPropertiesListedInLobby(customRoomPropertiesPublishedInLobby);
        }
        else
        {
            photonGameClient.CurrentRoom.IsOpen = false;
            photonGameClient.CurrentRoom.IsVisible = false;
        }

        if (OnJoined != null)
        {
            OnJoined(this, photonGameClient.CurrentRoom.Name, photonGameClient.CurrentRoom.PlayerCount);
        }
    }

    private void OnOtherPlayerJoinToRoom(object sender, EventData photonEvent)
    {
        if (OnOtherPlayerJoined != null)
        {
            OnOtherPlayerJoined(this, photonGameClient.CurrentRoom.Name, photonGameClient.CurrentRoom.PlayerCount);
        }
    }
    /// <summary>
    /// Full, closed and missing rooms get localized text; any other error shows the server message
    /// followed by the code.
    /// </summary>
    private void OnJoinToRoomFailed(object sender, short errorCode, string errorMessage)
    {
        if (OnCreateOrJoinToRoomFailed != null)
        {
            string message = errorMessage + " Error Code: " + errorCode;
            switch(errorCode)
            {
                case ErrorCode.GameFull:
                    message = Localization.Get("GameFullKey");
                    break;
                case ErrorCode.GameClosed:
                    message = Localization.Get("GameClosedKey");
                    break;
                case ErrorCode.GameDoesNotExist:
                    message = Localization.Get("GameDoesNotExistKey");
                    break;
            }
            OnCreateOrJoinToRoomFailed(this, message);
        }  
    }
    private void OnOtherPlayerLeaveRoom(object sender, EventData photonEvent)
    {
        if (OnOtherPlayerLeft != null)
        {
            OnOtherPlayerLeft(this, photonGameClient.CurrentRoom.Name, photonGameClient.CurrentRoom.PlayerCount);
        }
    }
    /// <summary>
    /// An abandon is reported the same way as a plain leave.
    /// </summary>
    private void OnOtherPlayerAbandonRoom(object sender, EventData photonEvent)
    {
        OnOtherPlayerLeaveRoom(sender, photonEvent);
    }
    private void OnPropertiesUpdated(object sender, EventData photonEvent)
    {
    }
    
    /// <summary>
    /// Codes not listed fall through the switch and are ignored.
    /// </summary>
    private void OnCustomEvent(object sender, EventData photonEvent)
    {
        switch (photonEvent.Code)
        {
            case CustomGameEventCode.GameStarts:
                gameHasStarted(photonEvent);
                break;
            case CustomGameEventCode.MoveBid:
                otherPlayerHasBid(photonEvent);
                break;
            case CustomGameEventCode.EndBid:
                masterClientHasEndedBid(photonEvent);
                break;
            case CustomGameEventCode.SelectFirstPlayer:
                otherPlayerHasSelectedFirstPlayer(photonEvent);
                break;
            case CustomGameEventCode.MoveCompleteTurn:
                otherPlayerHasCompleteTurn(photonEvent);
                break;
            case CustomGameEventCode.Surrender:
                otherPlayerSurrendered(photonEvent);
                break;
            case CustomGameEventCode.ChatMsg:
                roomChatMessageArrived(photonEvent);
                break;
        }
    }

    private void gameHasStarted(EventData photonEvent)
    {
        Debug.Log("Multiplayer Game has started!");
        if (OnGameStarted != null)
        {
            OnGameStarted(this);
            setLocalPlayerReadyToPlayStatus(false);
        }
    }
    /// <summary>
    /// Bid and first-player events identify the sender by Photon actor number, translated here to
    /// the in-game index; -1 when the sender has no index.
    /// </summary>
    private void otherPlayerHasBid (EventData photonEvent)
    {
        int bidValue = (int)photonEvent[ParameterCode.Data];
        int playerID = GetPlayerInGameIdFromActorNumber((int)photonEvent[ParameterCode.ActorNr]);
        Debug.Log("The player number: " + playerID + " has bid: " + bidValue);
        if (OnOtherPlayerBid != null)
            OnOtherPlayerBid(this, playerID, bidValue);
    }

    /// <summary>
    /// The winner index is passed on as sent, without translation.
    /// </summary>
    private void masterClientHasEndedBid(EventData photonEvent)
    {
        int winPlayerIndex = (int)photonEvent[ParameterCode.Data];
        Debug.Log("The player number: " + winPlayerIndex + " has won the bid.");
        if (OnBidEnd != null)
        {
            OnBidEnd(this, winPlayerIndex);
        }
    }
    private void otherPlayerHasSelectedFirstPlayer(EventData photonEvent)
    {
        int selectedPlayerId = (int) photonEvent[ParameterCode.Data];
        int playerID = GetPlayerInGameIdFromActorNumber((int)photonEvent[ParameterCode.ActorNr]);
        Debug.Log("The player number: " + playerID + " has selected the player number: " + selectedPlayerId + " to start the game.");
        if (OnOtherPlayerSelectFirstPlayer != null)
            OnOtherPlayerSelectFirstPlayer(this, playerID, selectedPlayerId);
    }

    private void otherPlayerHasCompleteTurn(EventData photonEvent)
    {
        int playerWhichCompletedActionID = GetPlayerInGameIdFromActorNumber ((int)photonEvent[ParameterCode.ActorNr]);

        string playerMove = (string)photonEvent[ParameterCode.Data];

        ComplexPlayerTurnInfo playerTurnInfo = GameDataManager.GetPlayerTurnInfoFromFormatedString(playerMove);

        Debug.Log("The player number: " + playerWhichCompletedActionID + " has completed turn.");
        if (OnOtherPlayerCompletedTurn != null)
            OnOtherPlayerCompletedTurn(this, playerWhichCompletedActionID, playerTurnInfo);
    }
    private void otherPlayerSurrendered(EventData photonEvent)
    {
        int playerThatSurrendered = (int)photonEvent[ParameterCode.Data];
        Debug.Log("The player number: " + playerThatSurrendered + " surrendered!");
        if (OnOtherPlayerSurrender != null)
        {
            OnOtherPlayerSurrender(this, playerThatSurrendered);
        }
    }
    /// <summary>
    /// Messages from actors not in the room's player table are dropped. The time is the receiver's
    /// clock, not the sender's, and only the master client appends to the stored history, so each
    /// message is saved once.
    /// </summary>
    private void roomChatMessageArrived(EventData photonEvent)
    {
        Player p;
        int actorNumber = (int)photonEvent[ParameterCode.ActorNr];
        if (photonGameClient.CurrentRoom.Players.TryGetValue( actorNumber, out p))
        {
            Debug.Log("Chat Message from " + p.NickName + ": " + photonEvent[ParameterCode.Data]);

            MultiplayerPlayerInfo senderInfo = getMultiplayerPlayerInfoFromPlayer(p, photonGameClient.CurrentRoom);

            string message = (string)photonEvent[ParameterCode.Data];

            ChatMessageInfo messageInfo = new ChatMessageInfo();

            messageInfo.Message = message;
            messageInfo.SenderName = senderInfo.Nickname;
            messageInfo.SenderColor = senderInfo.PlayerColor;
            messageInfo.IsSenderLocal = senderInfo.IsLocal;
            messageInfo.Time = PhotonChatClient.GetNowTimeInMilliseconds();


            if (OnRoomChatMessageArrived != null)
            {
                OnRoomChatMessageArrived(this, messageInfo);
            }
            if (IsLocalPlayerTemporaryOrNormalMasterClient())
            {
                addNewMessageToRoomChatHistory(actorNumber, messageInfo);
            }
        }
    }

    /// <summary>
    /// The Photon master client flag, false outside a room; this can differ from the owner given by
    /// IsLocalPlayerRoomOwner.
    /// </summary>
    public bool IsLocalPlayerTemporaryOrNormalMasterClient()
    {
        bool isMasterClient = false;
        if(IsConnectedAndInRoom)
        {
            isMasterClient = photonGameClient.LocalPlayer.IsMasterClient;
        }
        return isMasterClient;
    }

    /// <summary>
    /// Keeps a rolling window of ChatSizeHistory entries: the oldest are dropped until there is
    /// room, the new one is appended and every slot is rewritten from 0. Example: with 8 stored,
    /// slot 0 is dropped, the rest move down one and the new message lands in slot 7.
    /// </summary>
    private bool addNewMessageToRoomChatHistory(int actorNr, ChatMessageInfo messageInfo)
    {
        List<int> actorsNumbers;
        List<ChatMessageInfo> messagesInfo;
        bool added = false;
        if (getRoomChatHistory(out actorsNumbers, out messagesInfo))
        {
            while(actorsNumbers.Count >= ChatSizeHistory)
            {
                actorsNumbers.RemoveAt(0);
                messagesInfo.RemoveAt(0);
            }
            actorsNumbers.Add(actorNr);
            messagesInfo.Add(messageInfo);
            Hashtable roomChatHistory = new Hashtable();

            for (int i = 0; i < actorsNumbers.Count; i++)
            {
                roomChatHistory[chatMessageActorKey + i] = actorsNumbers[i];
                roomChatHistory[chatMessageKey + i] = messagesInfo[i].Message;
                roomChatHistory[chatMessageNickKey + i] = messagesInfo[i].SenderName;
                roomChatHistory[chatMessageTimeKey + i] = messagesInfo[i].Time;
            }
            added = photonGameClient.OpSetCustomPropertiesOfRoom(roomChatHistory, null, sendToWebhookFlag);
        }

        return added;
    }
    /// <summary>
    /// Reads slots from 0 upward and stops at the first missing message key, so any slot after a
    /// gap is not read; a missing time leaves the default value.
    /// </summary>
    private bool getRoomChatHistory(out List<int> actorsNumbers, out List<ChatMessageInfo> messagesInfo)
    {
        bool getted = false;
        actorsNumbers = new List<int>();
        messagesInfo = new List<ChatMessageInfo>();
        if (IsConnectedAndInRoom)
        {
            getted = true;

            for (int i = 0; i < ChatSizeHistory; i++)
            {
                if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(chatMessageKey + i))
                {
                    actorsNumbers.Add ( (int)photonGameClient.CurrentRoom.CustomProperties[chatMessageActorKey + i] );

                    ChatMessageInfo messageInfo = new ChatMessageInfo();
                    messageInfo.Message = (string)photonGameClient.CurrentRoom.CustomProperties[chatMessageKey + i];
                    messageInfo.SenderName = (string)photonGameClient.CurrentRoom.CustomProperties[chatMessageNickKey + i];
                    if (photonGameClient.CurrentRoom.CustomProperties.ContainsKey(chatMessageTimeKey + i))
                    {
                        messageInfo.Time = (long)photonGameClient.CurrentRoom.CustomProperties[chatMessageTimeKey + i];
                    }
                    messagesInfo.Add (messageInfo);
                }
                else
                    break;
            }
        }
        return getted;
    }

    private void globalChatMessagesArrived (object sender, ChatMessageInfo[] messagesInfo)
    {
        if (OnGlobalChatMessagesArrived != null)
        {
            OnGlobalChatMessagesArrived(this, messagesInfo);
        }
    }

    /// <summary>
    /// Callback given to the chat client; copies nickname, message and time, the time as text, into
    /// a WebRpc payload.
    /// </summary>
    private void archieveGlobalChatMessageOnServer (Hashtable message)
    {
        if (IsConnected)
        {
            Dictionary<string, string> data = new Dictionary<string, string>
            {
                { PhotonChatClient.NicknameKey, (string)message[PhotonChatClient.NicknameKey] },
                { PhotonChatClient.MessageKey, (string)message[PhotonChatClient.MessageKey] },
                { PhotonChatClient.TimeKey, ((long)message[PhotonChatClient.TimeKey]).ToString() }
            };

            photonGameClient.OpWebRpc("ArchieveGlobalChatMessage", data);
        }
    }

    private bool getGlobalChatMessageHistoryFromServer()
    {
        bool wentToServer = false;
        if (IsConnected)
        {
            wentToServer = photonGameClient.OpWebRpc("GetGlobalChatHistory");
        }
        return wentToServer;
    }

    /// <summary>
    /// History from the server goes to the chat client before the event fires, so subscribers that
    /// call GetGlobalChatHistory see the new entries.
    /// </summary>
    private void OnGlobalChatHistoryRecived (object sender, Hashtable[] messages)
    {
        if (photonChatClient != null)
        {
            photonChatClient.OnGetGlobalChatHistoryFromPlayFabServer (this, messages);

            if (OnGlobalChatHistoryArrived != null)
            {
                OnGlobalChatHistoryArrived(this);
            }
        }
    }

    /// <summary>
    /// Metoda zwraca tablice z zajetymi kolorami jako indexy zwroci wiec rozmiar tablicy kolorow,
    /// wszedzie tam gdzie jest wpisane true wiadomo ze kolor zajety,
    /// jezeli podana lista nie bedzie nulem to wtedy bedziemy w niej szukali graczy i tworzyli z nich kolory
    /// a nie pytali z property serwera
    /// </summary>
    /// <param name="players"></param>
    /// <returns></returns>
    private bool[] getUseOfColorsArray(List<MultiplayerPlayerInfo> players = null)
    {
        if (players == null)
            players = GetMultiplayerPlayersInfoList();

        bool[] colorUseOfArray = new bool[5];
        for (int i = 0; i < players.Count; i++)
        {
            // Example: players holding the colors with indices 0 and 3 give true, false, false,
            // true, false.
            if (players[i].PlayerColor != PlayerColor.NoColor)
                colorUseOfArray[PlayerInfo.GetIndexFromPlayerColor(players[i].PlayerColor)] = true;
        }
        return colorUseOfArray;
    }
    /// <summary>
    /// zwraca za kazdym razem najwczesniejszy dostepny kolor i zawsze wiadomo ze nie bedzie on nullem ponieważ po zajeciu 
    /// wymaganej ilości kolorów przestaną równocześnie zajęcia i nie uruchomią się przyciski.
    /// </summary>
    /// <param name="players"></param>
    /// <returns></returns>
    private PlayerColor getFirstUntakenPawnColor(List<MultiplayerPlayerInfo> players)
    {
        bool[] usageOFArray = getUseOfColorsArray(players);
        // NoColor comes back only when all five slots are taken.
        PlayerColor color = PlayerColor.NoColor;
        for (int i = 0; i < usageOFArray.Length; i++)
        {
            if (!usageOFArray[i])
            {
                color = PlayerInfo.GetPlayerColorFromIndex(i);
                break;
            }
        }
        return color;
    }
    /// <summary>
    /// Metoda sluzci czyszczeniu właściciela w dostepnych kolrach gracza
    /// </summary>
    /// <returns></returns>
    private bool freePawnColorOfLocalPlayer()
    {
        bool freedPawnColor = false;
        if (IsConnectedAndInRoom)
        {
            // Passes the local actor number as the expected owner, so the slot is cleared only if
            // this player still holds it.
            MultiplayerPlayerInfo playerInfo = GetMultiplayerPlayerInfoOfLocalPlayer();
            PlayerColor pawnColor = playerInfo.PlayerColor;
            freedPawnColor = cleanOwnerOfPawnColor(pawnColor, photonGameClient.LocalPlayer.ID);
        }
        return freedPawnColor;
    }
    /// <summary>
    /// Metoka przeznaczona do wyczyszczenia wlasciciela koloru
    /// </summary>
    /// <param name="pawnColor"></param>
    /// <param name="expectedColorOwner"></param>
    /// <returns></returns>
    private bool cleanOwnerOfPawnColor(PlayerColor pawnColor, int expectedColorOwner = -1)
    {
        bool cleaned = false;
        // With the default -1 the slot is cleared unconditionally; any other owner makes the clear
        // depend on that slot still holding it. NoColor sends nothing.
        if (pawnColor != PlayerColor.NoColor)
        {
            int pawnColorIndex = PlayerInfo.GetIndexFromPlayerColor(pawnColor);

            Hashtable newRoomProperties = new Hashtable();
            newRoomProperties[playerColorKey + pawnColorIndex] = 0;
            Hashtable expectedRoomProperties = null;
            if (expectedColorOwner > -1)
            {
                expectedRoomProperties = new Hashtable();
                expectedRoomProperties[playerColorKey + pawnColorIndex] = expectedColorOwner;
            }
            cleaned = photonGameClient.OpSetCustomPropertiesOfRoom(newRoomProperties, expectedRoomProperties, sendToWebhookFlag);
        }
        return cleaned;
    }
    /// <summary>
    /// Snapshot built from actor and room data; as a struct it is copied on assignment, so changing
    /// a copy leaves the list it came from untouched. A default instance has PlayerInGameID 0, not
    /// -1.
    /// </summary>
    public struct MultiplayerPlayerInfo
    {
        public string Nickname;
        public int ActorNumber;
        public int PlayerInGameID;
        public PlayerColor PlayerColor;
        public bool IsLocal;
        public bool IsActive;
        public bool Ready;
    }

    public delegate void OnBidEndHandler(object sender, int winPlayerIndex);
    public delegate void OnChangeDisplayNameHandler(object sender, bool success, string errorMessage);
    public delegate void OnCreateOrJoinToRoomFailedHanlder(object sender, string message);
    public delegate void OnGameStartedHandler(object sender);
    /// <summary>
    /// savedGamesList is a copy of the client's list, and openRooms is the merged list from
    /// GetOpenRoomsList.
    /// </summary>
    public delegate void OnGamesListRecivedHanlder(object sender, List<RoomGameInfo> savedGamesList, List<RoomGameInfo> openRooms);
    public delegate void OnGlobalChatHistoryArrivedHandler(object sender);
    public delegate void OnGlobalChatMessagesArrivedHandler(object sender, ChatMessageInfo[] messagesInfo);
    public delegate void OnJoinedHanlder(object sender, string roomName, int amountOfPlayersInRoom);
    public delegate void OnLeavedHanlder();
    public delegate void OnOtherPlayerBidHandler(object sender, int playerInGameId, int bidValue);
    /// <summary>
    /// playerInGameId is the sender's in-game index, not its Photon actor number.
    /// </summary>
    public delegate void OnOtherPlayerCompletedTurnHandler(object sender, int playerInGameId, ComplexPlayerTurnInfo playerTurnInfo);
    public delegate void OnOtherPlayerJoinedHanlder(object sender, string roomName, int amountOfPlayersInRoom);
    public delegate void OnOtherPlayerLeftHanlder(object sender, string roomName, int amountOfPlayersInRoom);
    public delegate void OnOtherPlayerSelectFirstPlayerHandler(object sender, int playerInGameId, int selectedPlayerID);
    public delegate void OnOtherPlayerSurrenderHandler(object sender, int playerInGameId);
    public delegate void OnRoomChatMessageArrivedHandler(object sender, ChatMessageInfo messageInfo);
    public delegate void OnSendAccountRecoveryEmailResultRecivedHandler(object sender, bool success, string errorMessage);
    public delegate void OnSetupAccountDetailsResultRecivedHandler(object sender, bool succes, string message);
    public delegate void OnSignUpNewUserFailedHandler(object sender, string message);
    /// <summary>
    /// remainingTime is in seconds and is raised on every timer tick of a timed game.
    /// </summary>
    public delegate void OnTimeElapsedHandler(object sender, float remainingTime);
    public delegate void OnTurnTimeLimitReachedHandler(object sender);
    public delegate void OnUserDisconnectedHandler(object sender);
    public delegate void OnUserLoginOperationResultRecivedHandler(object sender, bool success, string errorMessage);
}
