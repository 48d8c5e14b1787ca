// Stands in for the core types of Photon3Unity3D (ExitGames.Client.Photon): events, responses, status codes, SupportClass.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte
    {
        Udp = 0,
        Tcp = 1
    }

    public enum DebugLevel : byte
    {
        OFF = 0,
        ERROR = 1,
        WARNING = 2,
        INFO = 3,
        ALL = 5
    }

    /// <summary>
    /// Holds only some of Photon's status codes, with the same numbers.
    /// </summary>
    public enum StatusCode
    {
        Connect = 1024,
        Disconnect = 1025,
        Exception = 1026,
        ExceptionOnConnect = 1023,
        SecurityExceptionOnConnect = 1022,
        ExceptionOnReceive = 1039,
        DisconnectByClientTimeout = 1040,
        DisconnectByServerTimeout = 1041,
        DisconnectByServerLogic = 1043
    }

    public class EventData
    {
        public byte Code;
        public Dictionary<byte, object> Parameters;

        public object this[byte key]
        {
            get
            {
                object value;
                Parameters.TryGetValue(key, out value);
                return value;
            }
            set
            {
                Parameters[key] = value;
            }
        }

        public override string ToString()
        {
            return string.Format("Event {0}: {1}", Code, SupportClass.DictionaryToString(Parameters));
        }
    }

    public class OperationResponse
    {
        public byte OperationCode;
        public short ReturnCode;
        public string DebugMessage;
        public Dictionary<byte, object> Parameters;

        public object this[byte parameterCode]
        {
            get
            {
                object value;
                Parameters.TryGetValue(parameterCode, out value);
                return value;
            }
            set
            {
                Parameters[parameterCode] = value;
            }
        }

        public override string ToString()
        {
            return string.Format("OperationResponse {0}: ReturnCode: {1}.", OperationCode, ReturnCode);
        }
    }

    public class SupportClass
    {
        // Same shape as Photon's: {(KeyType)key=(ValueType)value, ...}
        public static string DictionaryToString(IDictionary dictionary)
        {
            if (dictionary == null) return "null";
            StringBuilder sb = new StringBuilder("{");
            bool first = true;
            foreach (DictionaryEntry entry in dictionary)
            {
                if (!first) sb.Append(", ");
                first = false;
                sb.Append(TypedValue(entry.Key)).Append("=").Append(TypedValue(entry.Value));
            }
            return sb.Append("}").ToString();
        }

        static string TypedValue(object value)
        {
            if (value == null) return "null";
            IDictionary nested = value as IDictionary;
            string text = nested != null ? DictionaryToString(nested) : value.ToString();
            return "(" + value.GetType().Name + ")" + text;
        }
    }
}
