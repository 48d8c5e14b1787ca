// Stands in for the types of the Photon Chat API (ExitGames.Client.Photon.Chat): listener, states, authentication values, codes.
using System;

namespace ExitGames.Client.Photon.Chat
{
    public interface IChatClientListener
    {
        void DebugReturn(DebugLevel level, string message);
        void OnDisconnected();
        void OnConnected();
        void OnChatStateChange(ChatState state);
        void OnGetMessages(string channelName, string[] senders, object[] messages);
        void OnPrivateMessage(string sender, object message, string channelName);
        void OnSubscribed(string[] channels, bool[] results);
        void OnUnsubscribed(string[] channels);
        void OnStatusUpdate(string user, int status, bool gotMessage, object message);
    }

    public enum ChatState
    {
        Uninitialized,
        ConnectingToNameServer,
        ConnectedToNameServer,
        Authenticating,
        Authenticated,
        DisconnectingFromNameServer,
        ConnectingToFrontEnd,
        ConnectedToFrontEnd,
        Disconnecting,
        Disconnected
    }

    public enum CustomAuthenticationType : byte
    {
        Custom = 0,
        None = byte.MaxValue
    }

    public class AuthenticationValues
    {
        public CustomAuthenticationType AuthType = CustomAuthenticationType.None;
        public string AuthGetParameters;
        public string UserId;

        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId)
        {
            UserId = userId;
        }

        public virtual void AddAuthParameter(string key, string value)
        {
            string ampersand = string.IsNullOrEmpty(AuthGetParameters) ? "" : "&";
            AuthGetParameters = string.Format("{0}{1}{2}={3}", AuthGetParameters, ampersand, Uri.EscapeDataString(key), Uri.EscapeDataString(value ?? ""));
        }
    }

    internal class ChatOperationCode
    {
        public const byte Authenticate = 230;
        public const byte Subscribe = 0;
        public const byte Publish = 2;
    }

    internal class ChatEventCode
    {
        public const byte ChatMessages = 0;
        public const byte Subscribe = 5;
    }

    internal class ChatParameterCode
    {
        public const byte Channels = 0;
        public const byte Channel = 1;
        public const byte Messages = 2;
        public const byte Message = 3;
        public const byte Senders = 4;
        public const byte HistoryLength = 14;
        public const byte SubscribeResults = 15;
        public const byte UserId = 225;
        public const byte ClientAuthenticationParams = 216;
    }
}
