// Stands in for the Photon server's value types and codes: property tables, enum values passed through, operation/event/error codes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace PhotonServer
{
    // A Photon Hashtable as the server holds it (keys: strings, or bytes for the well-known properties).
    internal sealed class PropTable : Dictionary<object, object>
    {
        public object Get(object key)
        {
            object value;
            TryGetValue(key, out value);
            return value;
        }
    }

    // An enum value of a client type the server does not know: kept by name and number and sent back as it came.
    internal sealed class EnumValue
    {
        public readonly string TypeName;
        public readonly object Value;

        public EnumValue(string typeName, object value)
        {
            TypeName = typeName;
            Value = value;
        }

        public override bool Equals(object obj)
        {
            EnumValue other = obj as EnumValue;
            return other != null && other.TypeName == TypeName && Equals(other.Value, Value);
        }

        public override int GetHashCode()
        {
            return TypeName.GetHashCode() ^ (Value != null ? Value.GetHashCode() : 0);
        }

        public override string ToString()
        {
            return TypeName + "(" + Value + ")";
        }
    }

    internal static class Values
    {
        public static bool Same(object a, object b)
        {
            if (a == null || b == null) return a == null && b == null;
            byte[] ba = a as byte[];
            byte[] bb = b as byte[];
            if (ba != null && bb != null) return ba.SequenceEqual(bb);
            return a.Equals(b);
        }

        public static string Show(object value)
        {
            if (value == null) return "null";
            byte[] bytes = value as byte[];
            if (bytes != null) return "byte[" + bytes.Length + "]";
            System.Collections.IDictionary table = value as System.Collections.IDictionary;
            if (table != null)
            {
                List<string> entries = new List<string>();
                foreach (System.Collections.DictionaryEntry entry in table) entries.Add(entry.Key + "=" + Show(entry.Value));
                return "{" + string.Join(", ", entries.ToArray()) + "}";
            }
            Array array = value as Array;
            if (array != null) return "[" + string.Join(", ", array.Cast<object>().Select(Show).ToArray()) + "]";
            return value.ToString();
        }
    }

    internal static class Op
    {
        public const byte Authenticate = 230;
        public const byte JoinLobby = 229;
        public const byte CreateGame = 227;
        public const byte JoinGame = 226;
        public const byte Leave = 254;
        public const byte RaiseEvent = 253;
        public const byte SetProperties = 252;
        public const byte WebRpc = 219;

        // Photon Chat
        public const byte ChatSubscribe = 0;
        public const byte ChatPublish = 2;
    }

    internal static class Ev
    {
        public const byte GameList = 230;
        public const byte GameListUpdate = 229;
        public const byte Join = 255;
        public const byte Leave = 254;
        public const byte PropertiesChanged = 253;

        // Photon Chat
        public const byte ChatMessages = 0;
        public const byte ChatSubscribe = 5;
    }

    internal static class Param
    {
        public const byte UserId = 225;
        public const byte RoomName = 255;
        public const byte ActorNr = 254;
        public const byte TargetActorNr = 253;
        public const byte ActorList = 252;
        public const byte Properties = 251;
        public const byte PlayerProperties = 249;
        public const byte GameProperties = 248;
        public const byte ReceiverGroup = 246;
        public const byte Data = 245;
        public const byte Code = 244;
        public const byte PlayerTTL = 235;
        public const byte IsInactive = 233;
        public const byte ExpectedValues = 231;
        public const byte GameList = 222;
        public const byte JoinMode = 215;
        public const byte UriPath = 209;
        public const byte WebRpcParameters = 208;
        public const byte WebRpcReturnCode = 207;
        public const byte WebRpcReturnMessage = 206;
        public const byte MasterClientId = 203;

        // Photon Chat
        public const byte ChatChannels = 0;
        public const byte ChatChannel = 1;
        public const byte ChatMessages = 2;
        public const byte ChatMessage = 3;
        public const byte ChatSenders = 4;
        public const byte ChatHistoryLength = 14;
        public const byte ChatSubscribeResults = 15;
    }

    internal static class Key
    {
        public const byte MaxPlayers = 255;
        public const byte IsVisible = 254;
        public const byte IsOpen = 253;
        public const byte PlayerCount = 252;
        public const byte Removed = 251;
        public const byte PropsListedInLobby = 250;
        public const byte MasterClientId = 248;
        public const byte PlayerName = 255;
        public const byte IsInactive = 254;
    }

    internal static class Err
    {
        public const short OperationNotAllowedInCurrentState = -3;
        public const short InvalidOperation = -2;
        public const short InvalidAuthentication = 0x7FFF;
        public const short GameIdAlreadyExists = 0x7FFF - 1;
        public const short GameFull = 0x7FFF - 2;
        public const short GameClosed = 0x7FFF - 3;
        public const short GameDoesNotExist = 0x7FFF - 9;
        public const short JoinFailedWithRejoinerNotFound = 0x7FFF - 19;
        public const short JoinFailedFoundActiveJoiner = 0x7FFF - 21;
        public const short ExternalHttpCallFailed = 0x7FFF - 23;
    }
}
