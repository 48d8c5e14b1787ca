// Stands in for the Photon Chat API's ChatClient: talks to the chat part of the PhotonServer stand-in and calls IChatClientListener from Service().
using System.Collections.Generic;
using ExitGames.Client.Photon.LoadBalancing;

namespace ExitGames.Client.Photon.Chat
{
    public class ChatClient
    {
        private readonly IChatClientListener listener;
        private readonly LoadBalancingPeer peer = new LoadBalancingPeer();
        private ChatState state = ChatState.Uninitialized;

        public AuthenticationValues AuthValues { get; set; }
        public int MessageLimit { get; set; }

        public ChatState State
        {
            get { return state; }
            private set
            {
                state = value;
                listener.OnChatStateChange(state);
            }
        }

        public ChatClient(IChatClientListener listener, ConnectionProtocol protocol = ConnectionProtocol.Udp)
        {
            this.listener = listener;
        }

        // appId and appVersion are not checked by the stand-in; the server is at PHOTON_SERVER.
        public bool Connect(string appId, string appVersion, AuthenticationValues authValues)
        {
            if (peer.IsOpen) return false;
            if (authValues != null) AuthValues = authValues;
            State = ChatState.ConnectingToNameServer;
            peer.Open("chat");
            return true;
        }

        public void Disconnect()
        {
            if (!peer.IsOpen) return;
            State = ChatState.Disconnecting;
            peer.Close();
            peer.Enqueue(StatusCode.Disconnect);
        }

        public void StopThread()
        {
            peer.Close();
        }

        // The stand-in sends at once; there are no acknowledgements to send.
        public void SendAcksOnly()
        {
        }

        public void Service()
        {
            object item;
            while (peer.TryDequeue(out item))
            {
                WireMessage message = item as WireMessage;
                if (message == null) OnStatus((StatusCode)item);
                else if (message.Kind == WireKind.Response) OnResponse(message);
                else if (message.Kind == WireKind.Event) OnEvent(message);
            }
        }

        public bool Subscribe(string[] channels, int messagesFromHistory)
        {
            if (State != ChatState.ConnectedToFrontEnd || channels == null || channels.Length == 0) return false;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ChatParameterCode.Channels] = channels;
            if (messagesFromHistory != 0) parameters[ChatParameterCode.HistoryLength] = messagesFromHistory;
            return peer.Send(ChatOperationCode.Subscribe, parameters);
        }

        public bool PublishMessage(string channelName, object message)
        {
            if (State != ChatState.ConnectedToFrontEnd || string.IsNullOrEmpty(channelName) || message == null) return false;
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[ChatParameterCode.Channel] = channelName;
            parameters[ChatParameterCode.Message] = message;
            return peer.Send(ChatOperationCode.Publish, parameters);
        }

        private void OnStatus(StatusCode status)
        {
            switch (status)
            {
                case StatusCode.Connect:
                    State = ChatState.ConnectedToNameServer;
                    Dictionary<byte, object> parameters = new Dictionary<byte, object>();
                    if (AuthValues != null)
                    {
                        if (AuthValues.UserId != null) parameters[ChatParameterCode.UserId] = AuthValues.UserId;
                        if (AuthValues.AuthGetParameters != null) parameters[ChatParameterCode.ClientAuthenticationParams] = AuthValues.AuthGetParameters;
                    }
                    State = ChatState.Authenticating;
                    peer.Send(ChatOperationCode.Authenticate, parameters);
                    break;
                case StatusCode.Disconnect:
                    peer.Close();
                    State = ChatState.Disconnected;
                    listener.OnDisconnected();
                    break;
                default:
                    listener.DebugReturn(DebugLevel.ERROR, "Chat connection to the Photon server stand-in ended: " + status);
                    break;
            }
        }

        private void OnResponse(WireMessage response)
        {
            if (response.Code != ChatOperationCode.Authenticate) return;
            if (response.ReturnCode != 0)
            {
                listener.DebugReturn(DebugLevel.ERROR, "Chat authentication failed: " + response.DebugMessage);
                Disconnect();
                return;
            }
            // The name server sends the client on to the front end.
            State = ChatState.Authenticated;
            State = ChatState.DisconnectingFromNameServer;
            State = ChatState.ConnectingToFrontEnd;
            State = ChatState.ConnectedToFrontEnd;
            listener.OnConnected();
        }

        private void OnEvent(WireMessage ev)
        {
            switch (ev.Code)
            {
                case ChatEventCode.ChatMessages:
                    listener.OnGetMessages((string)ev[ChatParameterCode.Channel], (string[])ev[ChatParameterCode.Senders], (object[])ev[ChatParameterCode.Messages]);
                    break;
                case ChatEventCode.Subscribe:
                    listener.OnSubscribed((string[])ev[ChatParameterCode.Channels], (bool[])ev[ChatParameterCode.SubscribeResults]);
                    break;
            }
        }
    }
}
