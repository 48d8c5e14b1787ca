// Stands in for the code constants and enums of Photon's LoadBalancing API 4.1 (OperationCode, EventCode, ParameterCode, ...).
namespace ExitGames.Client.Photon.LoadBalancing
{
    /// <summary>
    /// Has fewer states than the SDK's ClientState, so a state's number differs from the SDK's;
    /// compare states by name.
    /// </summary>
    public enum ClientState
    {
        Uninitialized,
        Authenticating,
        JoinedLobby,
        DisconnectingFromMasterserver,
        ConnectingToGameserver,
        ConnectedToGameserver,
        Joining,
        Joined,
        Leaving,
        DisconnectingFromGameserver,
        ConnectingToMasterserver,
        Disconnecting,
        Disconnected,
        ConnectedToMaster,
        ConnectingToNameServer,
        ConnectedToNameServer,
        DisconnectingFromNameServer
    }

    public enum ServerConnection
    {
        MasterServer,
        GameServer,
        NameServer
    }

    /// <summary>
    /// Lacks the SDK's MasterClient group.
    /// </summary>
    public enum ReceiverGroup : byte
    {
        Others = 0,
        All = 1
    }

    public enum CustomAuthenticationType : byte
    {
        Custom = 0,
        None = byte.MaxValue
    }

    public class OperationCode
    {
        public const byte Authenticate = 230;
        public const byte JoinLobby = 229;
        public const byte CreateGame = 227;
        public const byte JoinGame = 226;
        public const byte JoinRandomGame = 225;
        // The SDK names it Leave; the project calls it LeaveGame.
        public const byte LeaveGame = 254;
        public const byte RaiseEvent = 253;
        public const byte SetProperties = 252;
        public const byte WebRpc = 219;
    }

    public class EventCode
    {
        public const byte GameList = 230;
        public const byte GameListUpdate = 229;
        public const byte Join = 255;
        public const byte Leave = 254;
        public const byte PropertiesChanged = 253;
    }

    public class ParameterCode
    {
        public const byte ApplicationId = 224;
        public const byte AppVersion = 220;
        public const byte UserId = 225;
        public const byte ClientAuthenticationType = 217;
        public const byte ClientAuthenticationParams = 216;
        public const byte RoomName = 255;
        public const byte ActorNr = 254;
        public const byte TargetActorNr = 253;
        public const byte ActorList = 252;
        public const byte Properties = 251;
        public const byte Broadcast = 250;
        public const byte PlayerProperties = 249;
        public const byte GameProperties = 248;
        public const byte ReceiverGroup = 246;
        public const byte Data = 245;
        public const byte Code = 244;
        public const byte PublishUserId = 239;
        public const byte EmptyRoomTTL = 236;
        public const byte PlayerTTL = 235;
        public const byte EventForward = 234;
        public const byte IsInactive = 233;
        public const byte CheckUserOnJoin = 232;
        public const byte ExpectedValues = 231;
        public const byte GameList = 222;
        public const byte JoinMode = 215;
        public const byte UriPath = 209;
        public const byte WebRpcParameters = 208;
        public const byte WebRpcReturnCode = 207;
        public const byte WebRpcReturnMessage = 206;
        public const byte MasterClientId = 203;
    }

    public class GamePropertyKey
    {
        public const byte MaxPlayers = 255;
        public const byte IsVisible = 254;
        public const byte IsOpen = 253;
        public const byte PlayerCount = 252;
        public const byte Removed = 251;
        public const byte PropsListedInLobby = 250;
        public const byte MasterClientId = 248;
    }

    public class ActorProperties
    {
        public const byte PlayerName = 255;
        public const byte IsInactive = 254;
    }

    public class ErrorCode
    {
        public const int GameFull = 0x7FFF - 2;
        public const int GameClosed = 0x7FFF - 3;
        public const int GameDoesNotExist = 0x7FFF - 9;
    }

    /// <summary>
    /// Omits the SDK's modes 1 and 2.
    /// </summary>
    internal class JoinMode
    {
        public const byte Default = 0;
        public const byte RejoinOnly = 3;
    }
}
