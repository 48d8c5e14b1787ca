/*
 * Extends the Photon LoadBalancing client so game code can react through C# events instead of
 * overriding callbacks. Operation responses, room events and status changes each call the base
 * handler first. The base client's Server, CurrentRoom and LocalPlayer are therefore current when
 * they are turned into join, leave, property, custom-event and error notifications. WebRpc
 * responses are dispatched by name: saved-game lists replace the cached lists and go to listeners,
 * and global chat history is rebuilt from the response parameters into hashtables sorted by time
 * before OnGlobalChatHistoryRecived fires. Listeners always receive the client itself as sender.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using UnityEngine;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LoadBalancing;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonGameClient : LoadBalancingClient 
{
    public delegate void OnGameListUpdateHandler(object sender, List<RoomGameInfo> recivedActiveGamesList);
    public delegate void OnGlobalChatHistoryRecivedHandler(object sender, ExitGames.Client.Photon.Hashtable[] messages);
    public delegate void OnJoinToRoomHandler(object sender, ExitGames.Client.Photon.EventData photonEvent);
    public delegate void OnJoinToRoomFailedHandler(object sender, short errorCode, string errorMessage);
    public delegate void OnOtherPlayerJoinToRoomHandler(object sender, ExitGames.Client.Photon.EventData photonEvent);
    public delegate void OnOtherPlayerLeaveRoomHandler(object sender, ExitGames.Client.Photon.EventData photonEvent);
    public delegate void OnOtherPlayerAbandonRoomHandler(object sender, ExitGames.Client.Photon.EventData photonEvent);
    public delegate void OnPropertiesUpdatedHandler(object sender, ExitGames.Client.Photon.EventData photonEvent);
    public delegate void OnCustomEventHandler(object sender, ExitGames.Client.Photon.EventData photonEvent);
    public delegate void OnErrorEstablishingPhotonConnectionHandler(object sender);
    public delegate void OnDisconnectHandler(object sender);

    /// <summary>
    /// Raised with the newly built list after each successful GetGameList WebRpc.
    /// </summary>
    public event OnGameListUpdateHandler OnSavedGamesListUpdate;
    /// <summary>
    /// Raised with the newly built list after each successful GetOpenGameList WebRpc.
    /// </summary>
    public event OnGameListUpdateHandler OnOpenSavedGamesListUpdate;
    /// <summary>
    /// Carries chat history sorted by ascending time, with NicknameKey, MessageKey and TimeKey
    /// entries in PhotonChatClient's format.
    /// </summary>
    public event OnGlobalChatHistoryRecivedHandler OnGlobalChatHistoryRecived;
    public event OnJoinToRoomHandler OnJoinToRoom;
    public event OnJoinToRoomFailedHandler OnJoinToRoomFailed;
    public event OnOtherPlayerJoinToRoomHandler OnOtherPlayerJoinToRoom;
    public event OnOtherPlayerLeaveRoomHandler OnOtherPlayerLeaveRoom;
    /// <summary>
    /// Raised for another player's Leave event when IsInactive is missing or false.
    /// OnOtherPlayerLeaveRoom covers IsInactive true.
    /// </summary>
    public event OnOtherPlayerAbandonRoomHandler OnOtherPlayerAbandonRoom;
    public event OnPropertiesUpdatedHandler OnPropertiesUpdated;
    public event OnCustomEventHandler OnCustomEvent;
    public event OnErrorEstablishingPhotonConnectionHandler OnErrorEstablishingPhotonConnection;
    public event OnDisconnectHandler OnDisconnect;

    /// <summary>
    /// Replaced, not updated, on each list response, so references obtained earlier keep the old
    /// list.
    /// </summary>
    private List<RoomGameInfo> savedGames = new List<RoomGameInfo>();
    private List<RoomGameInfo> openSavedGames = new List<RoomGameInfo>();

    /// <summary>
    /// Returns the live list, which OnStatusChanged clears in place on disconnect.
    /// </summary>
    public List<RoomGameInfo> SavedGames
    {
        get
        {
            return savedGames;
        }
    }

    public List<RoomGameInfo> OpenSavedGames
    {
        get
        {
            return openSavedGames;
        }
    }

    /// <summary>
    /// Uses UDP, like the chat client.
    /// </summary>
    public PhotonGameClient() : base(ExitGames.Client.Photon.ConnectionProtocol.Udp) {

    }

    public override void OnOperationResponse(OperationResponse operationResponse)
    {
        // Base processing runs first, so Server and CurrentRoom reflect this response before the
        // checks below.
        base.OnOperationResponse(operationResponse);
        switch (operationResponse.OperationCode)
        {
            case ExitGames.Client.Photon.LoadBalancing.OperationCode.WebRpc:
                this.OnWebRpcResponse(new WebRpcResponse(operationResponse));
                break;
            case ExitGames.Client.Photon.LoadBalancing.OperationCode.CreateGame:
            case ExitGames.Client.Photon.LoadBalancing.OperationCode.JoinGame:
            case ExitGames.Client.Photon.LoadBalancing.OperationCode.JoinRandomGame:
                if (operationResponse.OperationCode == ExitGames.Client.Photon.LoadBalancing.OperationCode.JoinGame)
                {
                    Debug.Log("Join");
                }
                // A nonzero return code is a failure, passed on with the server's code and
                // message. Success has no event here; the local player's Join event in OnEvent
                // reports it.
                if (operationResponse.ReturnCode != 0)
                {
                    Debug.Log(string.Format("Join or Create failed for: '{2}' Code: {0} Msg: {1}", operationResponse.ReturnCode, operationResponse.DebugMessage, operationResponse[ExitGames.Client.Photon.LoadBalancing.ParameterCode.RoomName] as string));

                    if (OnJoinToRoomFailed != null)
                    {
                        OnJoinToRoomFailed(this, operationResponse.ReturnCode, operationResponse.DebugMessage);
                    }
                }
                // A join first succeeds on the master server, which only hands out the game server
                // address. The room is entered once the same operation succeeds on the game
                // server, so only that case logs the room name.
                if (this.Server == ExitGames.Client.Photon.LoadBalancing.ServerConnection.GameServer && operationResponse.ReturnCode == 0)
                {
                    Debug.Log("Join or Create succes. Room Id: " + CurrentRoom.Name);
                }
                break;
            case ExitGames.Client.Photon.LoadBalancing.OperationCode.JoinLobby:
                Debug.Log("Joined to Lobby");
                break;
            case ExitGames.Client.Photon.LoadBalancing.OperationCode.LeaveGame:
                Debug.Log("Left room. Room Id: " + (operationResponse[ExitGames.Client.Photon.LoadBalancing.ParameterCode.RoomName] as string));
                if (operationResponse.ReturnCode != 0)
                {
                    Debug.Log(string.Format("Error Code: {0} Msg: {1}", operationResponse.ReturnCode, operationResponse.DebugMessage));
                }
                break;
            case ExitGames.Client.Photon.LoadBalancing.OperationCode.SetProperties:
                if (operationResponse.ReturnCode != 0)
                {
                    Debug.Log(string.Format("Update properties failed for room: '{2}' Code: {0} Msg: {1}", operationResponse.ReturnCode, operationResponse.DebugMessage, CurrentRoom));
                }
                else
                {
                    Debug.Log("New room's/actor's properties set.");
                }
                break;
        }
    }

    public override void OnEvent(EventData photonEvent)
    {
        // Base handling updates room and player state before the events below are raised.
        base.OnEvent(photonEvent);
        switch (photonEvent.Code)
        {
            case ExitGames.Client.Photon.LoadBalancing.EventCode.PropertiesChanged:
                Debug.Log("Got properties via event.");
                if (OnPropertiesUpdated != null)
                {
                    OnPropertiesUpdated(this, photonEvent);
                }
                break;

            case ExitGames.Client.Photon.LoadBalancing.EventCode.Join:
                // The event's actor number tells whether the joiner is another player or the local
                // one, which decides between OnOtherPlayerJoinToRoom and OnJoinToRoom.
                if ((int)photonEvent[ExitGames.Client.Photon.LoadBalancing.ParameterCode.ActorNr] != LocalPlayer.ID)
                {
                    Debug.Log("Other player has joined to room.");
                    if(OnOtherPlayerJoinToRoom != null)
                    {
                        OnOtherPlayerJoinToRoom(this, photonEvent);
                    }
                }
                else
                {
                    Debug.Log("We have joined to room.");
                    if(OnJoinToRoom != null)
                    {
                        OnJoinToRoom(this, photonEvent);
                    }
                }
                break;
            case ExitGames.Client.Photon.LoadBalancing.EventCode.Leave:
                // Leave events about the local player are ignored.
                if ((int)photonEvent[ExitGames.Client.Photon.LoadBalancing.ParameterCode.ActorNr] != LocalPlayer.ID)
                {
                    bool isLeaveEvent = false;
                    object isInactive;
                    // IsInactive true raises OnOtherPlayerLeaveRoom. A missing or false flag falls
                    // through to OnOtherPlayerAbandonRoom, so exactly one of the two fires for
                    // each other player's Leave event.
                    if (photonEvent.Parameters.TryGetValue(ExitGames.Client.Photon.LoadBalancing.ParameterCode.IsInactive, out isInactive))
                    {
                        isLeaveEvent = (bool)isInactive;
                        if (isLeaveEvent)
                        {
                            Debug.Log("Room left by other player.");
                            if (OnOtherPlayerLeaveRoom != null)
                            {
                                OnOtherPlayerLeaveRoom(this, photonEvent);
                            }
                        }
                    }

                    if (!isLeaveEvent)
                    {
                        Debug.Log("Room ahandoned by other player.");
                        if (OnOtherPlayerAbandonRoom != null)
                        {
                            OnOtherPlayerAbandonRoom(this, photonEvent);
                        }
                    }
                }
                break;
        }

        //każdy custom event
        if (photonEvent.Code < 200 && OnCustomEvent != null)
        {
            // Photon reserves codes 200 and above for its own events, such as Join, Leave and
            // PropertiesChanged. So only application events reach OnCustomEvent, after any
            // handling above.
            OnCustomEvent(this, photonEvent);
        }
    }

    public override void DebugReturn(DebugLevel level, string message)
    {
        // Forwards library debug output to the Unity console after base handling.
        base.DebugReturn(level, message);
        Debug.Log(message);
    }

    public override void OnStatusChanged(StatusCode statusCode)
    {
        base.OnStatusChanged(statusCode);
        switch (statusCode)
        {
            case StatusCode.Connect:
                break;
            // In this switch a plain Disconnect only clears SavedGames, without raising
            // OnDisconnect. The error and timeout codes below raise OnDisconnect but leave the
            // list as it is.
            case StatusCode.Disconnect:
                SavedGames.Clear();
                break;
            // Failures while connecting raise OnErrorEstablishingPhotonConnection rather than
            // OnDisconnect, so listeners can tell a connection that never opened from one that
            // dropped.
            case StatusCode.ExceptionOnConnect:
                Debug.LogWarning(string.Format("Exception on connection level. Is the server running? Is the address ({0}) reachable?", this.CurrentServerAddress));
                throwOnErrorEstablishConnectionEvent();
                break;
            case StatusCode.SecurityExceptionOnConnect:
                Debug.LogError(string.Format("Error establishing a photon connection. StatusCode: {0}, ResentReliableCommands: {1}", statusCode, this.loadBalancingPeer.ResentReliableCommands));
                throwOnErrorEstablishConnectionEvent();
                break;
            case StatusCode.Exception:
            case StatusCode.ExceptionOnReceive:
            case StatusCode.DisconnectByClientTimeout:
            case StatusCode.DisconnectByServerTimeout:
            case StatusCode.DisconnectByServerLogic:
                Debug.LogError(string.Format("Error on connection level. StatusCode: {0}, ResentReliableCommands: {1}", statusCode, this.loadBalancingPeer.ResentReliableCommands));
                throwOnDisconnectEvent();
                break;
        }
    }

    private void throwOnErrorEstablishConnectionEvent()
    {
        if(OnErrorEstablishingPhotonConnection != null)
        {
            OnErrorEstablishingPhotonConnection(this);
        }
    }

    private void throwOnDisconnectEvent()
    {
        if(OnDisconnect != null)
        {
            OnDisconnect(this);
        }
    }

    /// <summary>
    /// Failed calls are only logged. On success the response name picks the handler. Names with no
    /// handling still get an empty branch, so they are not logged as unknown.
    /// </summary>
    private void OnWebRpcResponse(WebRpcResponse response)
    {
        if (response.ReturnCode == 0)
        {
            if (response.Name.Equals("GetGameList"))
            {
                // The list is rebuilt from the response, replacing the previous one, then passed
                // to listeners.
                savedGames = getRoomListFromResponse(response);

                if (OnSavedGamesListUpdate != null)
                {
                    OnSavedGamesListUpdate(this, savedGames);
                }
            }
            else if (response.Name.Equals("GetOpenGameList"))
            {
                openSavedGames = getRoomListFromResponse(response);

                if (OnOpenSavedGamesListUpdate != null)
                {
                    OnOpenSavedGamesListUpdate(this, openSavedGames);
                }
            }
            else if (response.Name.Equals("GetGameDetails"))
            {
                Dictionary<string, object> actors_and_details = response.Parameters["Actors"] as Dictionary<string, object>;

                // The CloudCode gives us "DebugInfo" with an info copy of the game state. Let's check the current turn ("t"):
                Dictionary<string, object> gameState = response.Parameters["State"] as Dictionary<string, object>;

                object debugInfoValue;
                if (gameState.TryGetValue("DebugInfo", out debugInfoValue))
                {
                    Dictionary<string, object> debugInfo = (Dictionary<string, object>)debugInfoValue;

                    object currentActorIndex;
                    int turn = -1;
                    if (debugInfo.TryGetValue("t", out currentActorIndex))
                    {
                        // The turn value is cast as a boxed int, so any other stored type makes
                        // this cast throw.
                        turn = (int)currentActorIndex;
                    }
                }
            }
            else if (response.Name.Equals("DeleteGame"))
            {
            }
            else if (response.Name.Equals("GetGlobalChatHistory"))
            {
                // A null parameter dictionary means there is no history, and no event is raised
                // then.
                if (response.Parameters == null)
                {
                    Debug.Log("GetGlobalChatHistory executed ok but didn't get content back. Probably Global Chat history is empty for now.");
                }
                else
                {
                    //Ręczne sortowanie wiadomości, które przyszły z serwera PlayFab, aby potem móc dokonać łączenia w PhotonChatClient.

                    Hashtable[] messages = new Hashtable[response.Parameters.Count];
                    // Each parameter key is a message time written as text, and each value a
                    // dictionary holding the nickname and text under the chat keys. Times also go
                    // into this parallel array, which is used only for sorting.
                    long[] message_times = new long[response.Parameters.Count];

                    int messages_index = 0;
                    foreach (KeyValuePair<string, object> pair in response.Parameters)
                    {
                        Dictionary<string, object> message = pair.Value as Dictionary<string, object>;

                        long time;
                        messages[messages_index] = new Hashtable();

                        // A key that does not parse leaves no time entry in the hashtable. Its
                        // sort time becomes 0, so it sorts first.
                        if (long.TryParse(pair.Key, out time))
                        {
                            messages[messages_index][PhotonChatClient.TimeKey] = time;
                        }

                        message_times[messages_index] = time;

                        // A missing nickname or text key is simply not copied.
                        if (message.ContainsKey(PhotonChatClient.NicknameKey))
                        {
                            messages[messages_index][PhotonChatClient.NicknameKey] = (string)message[PhotonChatClient.NicknameKey];
                        }
                        if (message.ContainsKey(PhotonChatClient.MessageKey))
                        {
                            messages[messages_index][PhotonChatClient.MessageKey] = (string)message[PhotonChatClient.MessageKey];
                        }
                        
                        messages_index++;
                    }
                    // Selection sort on the time array, swapping messages alongside. For example,
                    // times 30, 10, 20 become 10, 30, 20 after the first pass and 10, 20, 30 after
                    // the second.
                    for (int i = 0; i < response.Parameters.Count; ++i)
                    {
                        long minTimeIndex = i;
                        for (int j = i + 1; j < response.Parameters.Count; ++j)
                        {
                            if (message_times[j] < message_times[minTimeIndex])
                            {
                                minTimeIndex = j;
                            }
                        }
                        if (minTimeIndex != i)
                        {
                            Hashtable temp = messages[minTimeIndex];
                            long temp_time = message_times[minTimeIndex];

                            messages[minTimeIndex] = messages[i];
                            message_times[minTimeIndex] = message_times[i];

                            messages[i] = temp;
                            message_times[i] = temp_time;
                        }
                    }

                    // Listeners receive the array oldest first, the order in which
                    // PhotonChatClient's index-by-index history merge walks.
                    if (OnGlobalChatHistoryRecived != null)
                    {
                        OnGlobalChatHistoryRecived.Invoke(this, messages);
                    }
                }
            }
            else if (response.Name.Equals("SendNotif"))
            {
                Debug.Log(response.ReturnCode);
                Debug.Log("Response SendTurnNotif recived.");
                object innerReturn;
                // The Result parameter is read as a dictionary, and each of its entries is logged.
                if (response.Parameters.TryGetValue("Result", out innerReturn))
                {
                    Dictionary<string, object> innerReturnDict = innerReturn as Dictionary<string, object>;
                    foreach (KeyValuePair<string, object> item in innerReturnDict)
                    {
                        Debug.Log(String.Format("Key: {0} Value: {1}", item.Key, item.Value.ToString()));
                    }
                }
                else
                {
                    Debug.LogError("SendNotif: Result not recived!");
                }
            }
            else if (response.Name.Equals("ArchieveGlobalChatMessage"))
            {
            }
            else if (response.Name.Equals("SetEmailNewsEnabled"))
            {
                Debug.Log("Potwierdzenie z serwera: zmiana ustawień subskrybcji email.");
            }
            else
            {
                Debug.LogError("Unkown response recived");
            }
        }
        else
        {
            Debug.LogError("WebRpc failed! Code: " + response.ReturnCode + " Name: " + response.Name + " Message: " + response.DebugMessage);
        }
    }

    /// <summary>
    /// Always returns a new list, empty when the response carried no parameters. Each key/value
    /// pair becomes one RoomGameInfo filled by SetupFromKeyValuePairWebResponse.
    /// </summary>
    private List<RoomGameInfo> getRoomListFromResponse(WebRpcResponse response)
    {
        List<RoomGameInfo> roomList = new List<RoomGameInfo>();
        if (response.Parameters == null)
        {
            Debug.Log("WebRpc executed ok but didn't get content back. This happens for empty save-game lists.");
        }
        else
        {
            foreach (KeyValuePair<string, object> pair in response.Parameters)
            {
                RoomGameInfo info = new RoomGameInfo();
                info.SetupFromKeyValuePairWebResponse(pair);
                roomList.Add(info);
            }
        }
        return roomList;
    }

}
