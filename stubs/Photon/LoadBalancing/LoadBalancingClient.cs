// Stands in for Photon's LoadBalancingClient (LoadBalancing API 4.1): keeps the client state and talks to the PhotonServer stand-in.
using System;
using System.Collections.Generic;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingClient
    {
        public LoadBalancingPeer loadBalancingPeer;
        public Room CurrentRoom;
        public Dictionary<string, RoomInfo> RoomInfoList = new Dictionary<string, RoomInfo>();

        private ClientState state = ClientState.Uninitialized;
        private bool inLobby;
        // Set by a Leave response: the peer hops from the game server back to the master server.
        private bool hopToMaster;

        public event Action<ClientState> OnStateChangeAction;

        public string AppId { get; set; }
        public string AppVersion { get; set; }
        public AuthenticationValues AuthValues { get; set; }
        public ServerConnection Server { get; private set; }
        public Player LocalPlayer { get; internal set; }

        public string NickName
        {
            get { return LocalPlayer.NickName; }
            set { LocalPlayer.NickName = value; }
        }

        public ClientState State
        {
            get { return state; }
            protected internal set
            {
                state = value;
                if (OnStateChangeAction != null) OnStateChangeAction(state);
            }
        }

        public bool IsConnected
        {
            get { return loadBalancingPeer != null && State != ClientState.Uninitialized && State != ClientState.Disconnected; }
        }

        public string CurrentServerAddress
        {
            get { return loadBalancingPeer.ServerAddress; }
        }

        public LoadBalancingClient(ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            loadBalancingPeer = new LoadBalancingPeer();
            LocalPlayer = new Player(string.Empty, -1, true, null);
        }

        // The region is ignored: the stand-in server is always at PHOTON_SERVER.
        public bool ConnectToRegionMaster(string region)
        {
            if (loadBalancingPeer.IsOpen) return false;
            Server = ServerConnection.NameServer;
            State = ClientState.ConnectingToNameServer;
            loadBalancingPeer.Open("game");
            return true;
        }

        public void Disconnect()
        {
            if (!loadBalancingPeer.IsOpen) return;
            State = ClientState.Disconnecting;
            loadBalancingPeer.Close();
            loadBalancingPeer.Enqueue(StatusCode.Disconnect);
        }

        // Dispatches what has arrived, in order, to the callbacks below.
        public void Service()
        {
            object item;
            while (loadBalancingPeer.TryDequeue(out item))
            {
                WireMessage message = item as WireMessage;
                if (message == null)
                {
                    OnStatusChanged((StatusCode)item);
                }
                else if (message.Kind == WireKind.Response)
                {
                    OperationResponse response = new OperationResponse
                    {
                        OperationCode = message.Code,
                        ReturnCode = message.ReturnCode,
                        DebugMessage = message.DebugMessage,
                        Parameters = message.Parameters
                    };
                    bool entersRoom = (response.OperationCode == OperationCode.CreateGame || response.OperationCode == OperationCode.JoinGame) && response.ReturnCode == 0;
                    if (entersRoom && Server != ServerConnection.GameServer)
                    {
                        // The master server sends the client on to the game server, where the room is entered.
                        State = ClientState.DisconnectingFromMasterserver;
                        OnStatusChanged(StatusCode.Disconnect);
                        OnStatusChanged(StatusCode.Connect);
                    }
                    OnOperationResponse(response);
                    if (hopToMaster)
                    {
                        hopToMaster = false;
                        if (State != ClientState.DisconnectingFromNameServer && State != ClientState.DisconnectingFromGameserver) continue;
                        OnStatusChanged(StatusCode.Disconnect);
                        OnStatusChanged(StatusCode.Connect);
                    }
                }
                else if (message.Kind == WireKind.Event)
                {
                    OnEvent(new EventData { Code = message.Code, Parameters = message.Parameters });
                }
            }
        }

        public virtual void DebugReturn(DebugLevel level, string message)
        {
        }

        public virtual void OnStatusChanged(StatusCode statusCode)
        {
            switch (statusCode)
            {
                case StatusCode.Connect:
                    if (State == ClientState.ConnectingToNameServer)
                    {
                        State = ClientState.ConnectedToNameServer;
                        SendAuthenticate();
                    }
                    else if (State == ClientState.ConnectingToMasterserver)
                    {
                        Server = ServerConnection.MasterServer;
                        State = ClientState.Authenticating;
                        State = ClientState.ConnectedToMaster;
                        Send(OperationCode.JoinLobby, new Dictionary<byte, object>());
                    }
                    else if (State == ClientState.ConnectingToGameserver)
                    {
                        Server = ServerConnection.GameServer;
                        State = ClientState.ConnectedToGameserver;
                        State = ClientState.Joining;
                    }
                    break;
                case StatusCode.Disconnect:
                    if (State == ClientState.DisconnectingFromNameServer || State == ClientState.DisconnectingFromGameserver)
                    {
                        CleanCachedValues(false);
                        State = ClientState.ConnectingToMasterserver;
                    }
                    else if (State == ClientState.DisconnectingFromMasterserver)
                    {
                        CleanCachedValues(false);
                        State = ClientState.ConnectingToGameserver;
                    }
                    else
                    {
                        CleanCachedValues(true);
                        loadBalancingPeer.Close();
                        inLobby = false;
                        State = ClientState.Disconnected;
                    }
                    break;
                case StatusCode.ExceptionOnConnect:
                case StatusCode.ExceptionOnReceive:
                case StatusCode.DisconnectByServerLogic:
                    DebugReturn(DebugLevel.ERROR, "Connection to the Photon server stand-in at " + CurrentServerAddress + " ended: " + statusCode);
                    break;
            }
        }

        public virtual void OnOperationResponse(OperationResponse operationResponse)
        {
            switch (operationResponse.OperationCode)
            {
                case OperationCode.Authenticate:
                    if (operationResponse.ReturnCode != 0)
                    {
                        DebugReturn(DebugLevel.ERROR, "Authentication failed: " + operationResponse.DebugMessage);
                        Disconnect();
                    }
                    else
                    {
                        // The name server sends the client on to the master server.
                        State = ClientState.DisconnectingFromNameServer;
                        hopToMaster = true;
                    }
                    break;
                case OperationCode.JoinLobby:
                    if (operationResponse.ReturnCode == 0)
                    {
                        inLobby = true;
                        State = ClientState.JoinedLobby;
                    }
                    break;
                case OperationCode.CreateGame:
                case OperationCode.JoinGame:
                    if (operationResponse.ReturnCode != 0)
                    {
                        State = inLobby ? ClientState.JoinedLobby : ClientState.ConnectedToMaster;
                    }
                    else
                    {
                        GameEnteredOnGameServer(operationResponse);
                    }
                    break;
                case OperationCode.LeaveGame:
                    State = ClientState.DisconnectingFromGameserver;
                    hopToMaster = true;
                    break;
            }
        }

        public virtual void OnEvent(EventData photonEvent)
        {
            int actorNr = photonEvent.Parameters.ContainsKey(ParameterCode.ActorNr) ? (int)photonEvent[ParameterCode.ActorNr] : 0;
            Player originatingPlayer = null;
            if (CurrentRoom != null) CurrentRoom.Players.TryGetValue(actorNr, out originatingPlayer);

            switch (photonEvent.Code)
            {
                case EventCode.GameList:
                case EventCode.GameListUpdate:
                    {
                        if (photonEvent.Code == EventCode.GameList) RoomInfoList = new Dictionary<string, RoomInfo>();
                        Hashtable games = (Hashtable)photonEvent[ParameterCode.GameList];
                        foreach (KeyValuePair<object, object> game in games)
                        {
                            string name = (string)game.Key;
                            RoomInfo info = new RoomInfo(name, (Hashtable)game.Value);
                            if (info.removedFromList) RoomInfoList.Remove(name);
                            else RoomInfoList[name] = info;
                        }
                    }
                    break;
                case EventCode.Join:
                    if (CurrentRoom == null) break;
                    {
                        Hashtable playerProperties = (Hashtable)photonEvent[ParameterCode.PlayerProperties];
                        if (originatingPlayer == null)
                        {
                            CurrentRoom.StorePlayer(new Player(string.Empty, actorNr, false, playerProperties));
                        }
                        else
                        {
                            originatingPlayer.InternalCacheProperties(playerProperties);
                            originatingPlayer.IsInactive = false;
                        }
                        if (actorNr == LocalPlayer.ID)
                        {
                            int[] actorsInRoom = (int[])photonEvent[ParameterCode.ActorList];
                            foreach (int actor in actorsInRoom)
                            {
                                if (!CurrentRoom.Players.ContainsKey(actor)) CurrentRoom.StorePlayer(new Player(string.Empty, actor, false, null));
                            }
                        }
                    }
                    break;
                case EventCode.Leave:
                    if (CurrentRoom == null) break;
                    if (originatingPlayer != null)
                    {
                        object inactive = photonEvent[ParameterCode.IsInactive];
                        if (inactive != null && (bool)inactive) originatingPlayer.IsInactive = true;
                        else CurrentRoom.Players.Remove(actorNr);
                    }
                    if (photonEvent.Parameters.ContainsKey(ParameterCode.MasterClientId))
                    {
                        CurrentRoom.MasterClientId = (int)photonEvent[ParameterCode.MasterClientId];
                    }
                    break;
                case EventCode.PropertiesChanged:
                    if (CurrentRoom == null) break;
                    {
                        object target = photonEvent[ParameterCode.TargetActorNr];
                        int targetActorNr = target != null ? (int)target : 0;
                        Hashtable properties = (Hashtable)photonEvent[ParameterCode.Properties];
                        if (targetActorNr > 0) ReadoutActorProperties(targetActorNr, properties);
                        else CurrentRoom.InternalCacheProperties(properties);
                    }
                    break;
            }
        }

        public bool OpCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby lobby)
        {
            if (Server == ServerConnection.GameServer || !IsConnected) return false;
            if (roomOptions == null) roomOptions = new RoomOptions();

            Hashtable gameProperties = new Hashtable();
            gameProperties.MergeStringKeys(roomOptions.CustomRoomProperties);
            gameProperties[GamePropertyKey.IsOpen] = roomOptions.IsOpen;
            gameProperties[GamePropertyKey.IsVisible] = roomOptions.IsVisible;
            gameProperties[GamePropertyKey.PropsListedInLobby] = roomOptions.CustomRoomPropertiesForLobby;
            if (roomOptions.MaxPlayers > 0) gameProperties[GamePropertyKey.MaxPlayers] = roomOptions.MaxPlayers;

            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            if (roomName != null) parameters[ParameterCode.RoomName] = roomName;
            parameters[ParameterCode.GameProperties] = gameProperties;
            parameters[ParameterCode.PlayerProperties] = LocalPlayerProperties();
            parameters[ParameterCode.Broadcast] = true;
            if (roomOptions.CheckUserOnJoin) parameters[ParameterCode.CheckUserOnJoin] = true;
            if (roomOptions.PublishUserId) parameters[ParameterCode.PublishUserId] = true;
            if (roomOptions.PlayerTtl != 0) parameters[ParameterCode.PlayerTTL] = roomOptions.PlayerTtl;
            if (roomOptions.EmptyRoomTtl != 0) parameters[ParameterCode.EmptyRoomTTL] = roomOptions.EmptyRoomTtl;
            return Send(OperationCode.CreateGame, parameters);
        }

        public bool OpJoinRoom(string roomName)
        {
            return JoinRoom(roomName, JoinMode.Default);
        }

        public bool OpReJoinRoom(string roomName)
        {
            return JoinRoom(roomName, JoinMode.RejoinOnly);
        }

        private bool JoinRoom(string roomName, byte joinMode)
        {
            if (Server == ServerConnection.GameServer || !IsConnected || string.IsNullOrEmpty(roomName)) return false;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ParameterCode.RoomName] = roomName;
            parameters[ParameterCode.PlayerProperties] = LocalPlayerProperties();
            parameters[ParameterCode.Broadcast] = true;
            if (joinMode != JoinMode.Default) parameters[ParameterCode.JoinMode] = joinMode;
            return Send(OperationCode.JoinGame, parameters);
        }

        public bool OpLeaveRoom(bool becomeInactive)
        {
            if (CurrentRoom == null || Server != ServerConnection.GameServer) return false;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            if (becomeInactive) parameters[ParameterCode.IsInactive] = true;
            if (!Send(OperationCode.LeaveGame, parameters)) return false;
            State = ClientState.Leaving;
            return true;
        }

        public bool OpSetCustomPropertiesOfRoom(Hashtable propertiesToSet, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            Hashtable customGameProps = new Hashtable();
            customGameProps.MergeStringKeys(propertiesToSet);
            if (customGameProps.Count == 0)
            {
                DebugReturn(DebugLevel.ERROR, "OpSetCustomPropertiesOfRoom() failed. Parameter propertiesToSet must be non-null, not empty and contain at least one string key.");
                return false;
            }
            return OpSetPropertiesOfRoom(customGameProps, expectedProperties, webFlags);
        }

        [Obsolete("Use the overload with WebFlags.")]
        public bool OpSetCustomPropertiesOfRoom(Hashtable propertiesToSet, Hashtable expectedProperties, bool webForward)
        {
            return OpSetCustomPropertiesOfRoom(propertiesToSet, expectedProperties, new WebFlags((byte)(webForward ? 1 : 0)));
        }

        // protected internal in the SDK; the project calls it from outside, so the stand-in makes it public.
        public bool OpSetPropertiesOfRoom(Hashtable gameProperties, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            if (CurrentRoom == null) return false;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ParameterCode.Properties] = gameProperties;
            parameters[ParameterCode.Broadcast] = true;
            bool cas = expectedProperties != null && expectedProperties.Count > 0;
            if (cas) parameters[ParameterCode.ExpectedValues] = expectedProperties;
            if (webFlags != null && webFlags.WebhookFlags != 0) parameters[ParameterCode.EventForward] = webFlags.WebhookFlags;
            if (!Send(OperationCode.SetProperties, parameters)) return false;
            // Without expected values the change is cached at once; with them the server's echo brings it.
            if (!cas) CurrentRoom.InternalCacheProperties(gameProperties);
            return true;
        }

        // protected internal in the SDK; the project calls it from outside, so the stand-in makes it public.
        public bool OpSetPropertiesOfActor(int actorNr, Hashtable actorProperties, Hashtable expectedProperties = null, WebFlags webFlags = null)
        {
            if (CurrentRoom == null) return false;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ParameterCode.Properties] = actorProperties;
            parameters[ParameterCode.ActorNr] = actorNr;
            parameters[ParameterCode.Broadcast] = true;
            bool cas = expectedProperties != null && expectedProperties.Count > 0;
            if (cas) parameters[ParameterCode.ExpectedValues] = expectedProperties;
            if (webFlags != null && webFlags.WebhookFlags != 0) parameters[ParameterCode.EventForward] = webFlags.WebhookFlags;
            if (!Send(OperationCode.SetProperties, parameters)) return false;
            if (!cas) ReadoutActorProperties(actorNr, actorProperties);
            return true;
        }

        public virtual bool OpRaiseEvent(byte eventCode, object customEventContent, bool sendReliable, RaiseEventOptions raiseEventOptions)
        {
            if (CurrentRoom == null) return false;
            if (raiseEventOptions == null) raiseEventOptions = RaiseEventOptions.Default;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ParameterCode.Code] = eventCode;
            if (customEventContent != null) parameters[ParameterCode.Data] = customEventContent;
            if (raiseEventOptions.Receivers != ReceiverGroup.Others) parameters[ParameterCode.ReceiverGroup] = (byte)raiseEventOptions.Receivers;
            if (raiseEventOptions.Flags != null && raiseEventOptions.Flags.WebhookFlags != 0) parameters[ParameterCode.EventForward] = raiseEventOptions.Flags.WebhookFlags;
            return Send(OperationCode.RaiseEvent, parameters);
        }

        // The SDK's last parameter (sendAuthCookie) is left out; the project calls it with one or two arguments.
        public bool OpWebRpc(string uriPath, object parameters = null)
        {
            Dictionary<byte, object> opParameters = new Dictionary<byte, object>();
            opParameters[ParameterCode.UriPath] = uriPath;
            if (parameters != null) opParameters[ParameterCode.WebRpcParameters] = parameters;
            return Send(OperationCode.WebRpc, opParameters);
        }

        private bool Send(byte operationCode, Dictionary<byte, object> parameters)
        {
            bool sent = IsConnected && loadBalancingPeer.Send(operationCode, parameters);
            if (!sent) DebugReturn(DebugLevel.ERROR, "Operation " + operationCode + " could not be sent: not connected.");
            return sent;
        }

        private void SendAuthenticate()
        {
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ParameterCode.ApplicationId] = AppId ?? string.Empty;
            parameters[ParameterCode.AppVersion] = AppVersion ?? string.Empty;
            if (AuthValues != null)
            {
                if (AuthValues.UserId != null) parameters[ParameterCode.UserId] = AuthValues.UserId;
                parameters[ParameterCode.ClientAuthenticationType] = (byte)AuthValues.AuthType;
                if (AuthValues.AuthGetParameters != null) parameters[ParameterCode.ClientAuthenticationParams] = AuthValues.AuthGetParameters;
            }
            State = ClientState.Authenticating;
            Send(OperationCode.Authenticate, parameters);
        }

        private Hashtable LocalPlayerProperties()
        {
            Hashtable properties = new Hashtable();
            properties.MergeStringKeys(LocalPlayer.CustomProperties);
            properties[ActorProperties.PlayerName] = LocalPlayer.NickName;
            return properties;
        }

        private void GameEnteredOnGameServer(OperationResponse operationResponse)
        {
            inLobby = false;
            CurrentRoom = new Room((string)operationResponse[ParameterCode.RoomName], this);
            CurrentRoom.InternalCacheProperties((Hashtable)operationResponse[ParameterCode.GameProperties]);
            LocalPlayer.ChangeLocalID((int)operationResponse[ParameterCode.ActorNr]);
            LocalPlayer.IsInactive = false;
            CurrentRoom.StorePlayer(LocalPlayer);

            Hashtable actorProperties = (Hashtable)operationResponse[ParameterCode.PlayerProperties];
            if (actorProperties != null)
            {
                foreach (KeyValuePair<object, object> actor in actorProperties)
                {
                    ReadoutActorProperties((int)actor.Key, (Hashtable)actor.Value);
                }
            }
            State = ClientState.Joined;
        }

        private void ReadoutActorProperties(int actorNr, Hashtable properties)
        {
            Player player;
            if (CurrentRoom.Players.TryGetValue(actorNr, out player)) player.InternalCacheProperties(properties);
            else CurrentRoom.StorePlayer(new Player(string.Empty, actorNr, false, properties));
        }

        // As the SDK: leaving the game server drops the room, leaving the master server drops the room list.
        private void CleanCachedValues(bool disconnecting)
        {
            LocalPlayer.ChangeLocalID(-1);
            if (Server == ServerConnection.GameServer || disconnecting)
            {
                CurrentRoom = null;
                LocalPlayer.RoomReference = null;
            }
            if (Server == ServerConnection.MasterServer || disconnecting)
            {
                RoomInfoList.Clear();
            }
        }
    }
}
