// Stands in for Photon's wire protocol: one JSON line per message, every value tagged with its type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
#if PHOTON_SERVER
using WireTable = PhotonServer.PropTable;
#else
using WireTable = ExitGames.Client.Photon.Hashtable;
#endif

namespace ExitGames.Client.Photon
{
    internal enum WireKind { Hello, Operation, Response, Event }

    internal sealed class WireMessage
    {
        public WireKind Kind;
        public byte Code;
        public short ReturnCode;
        public string DebugMessage;
        public string Service;  // Hello only: "game" or "chat"
        public Dictionary<byte, object> Parameters = new Dictionary<byte, object>();

        public object this[byte key]
        {
            get { object v; Parameters.TryGetValue(key, out v); return v; }
            set { Parameters[key] = value; }
        }
    }

    internal static class PhotonWire
    {
        static readonly string[] kindNames = { "hello", "op", "resp", "ev" };

        public static string Write(WireMessage m)
        {
            JObject o = new JObject();
            o["k"] = kindNames[(int)m.Kind];
            o["c"] = (int)m.Code;
            if (m.ReturnCode != 0) o["r"] = (int)m.ReturnCode;
            if (m.DebugMessage != null) o["m"] = m.DebugMessage;
            if (m.Service != null) o["s"] = m.Service;
            JObject p = new JObject();
            foreach (KeyValuePair<byte, object> kv in m.Parameters)
            {
                p[kv.Key.ToString()] = Encode(kv.Value);
            }
            o["p"] = p;
            return o.ToString(Formatting.None);
        }

        public static WireMessage Read(string line)
        {
            JsonTextReader reader = new JsonTextReader(new StringReader(line));
            reader.DateParseHandling = DateParseHandling.None;
            reader.FloatParseHandling = FloatParseHandling.Double;
            JObject o = JObject.Load(reader);
            WireMessage m = new WireMessage();
            m.Kind = (WireKind)Array.IndexOf(kindNames, (string)o["k"]);
            m.Code = (byte)(int)o["c"];
            m.ReturnCode = o["r"] != null ? (short)(int)o["r"] : (short)0;
            m.DebugMessage = (string)o["m"];
            m.Service = (string)o["s"];
            JObject p = o["p"] as JObject;
            if (p != null)
            {
                foreach (JProperty prop in p.Properties())
                {
                    m.Parameters[byte.Parse(prop.Name)] = Decode(prop.Value);
                }
            }
            return m;
        }

        static JArray Tag(string tag, JToken value)
        {
            return new JArray(tag, value);
        }

        static string ElementTag(Type t)
        {
            if (t == typeof(bool)) return "z";
            if (t == typeof(byte)) return "y";
            if (t == typeof(short)) return "h";
            if (t == typeof(int)) return "i";
            if (t == typeof(long)) return "l";
            if (t == typeof(float)) return "f";
            if (t == typeof(double)) return "d";
            if (t == typeof(string)) return "s";
            if (t == typeof(WireTable)) return "H";
            if (t == typeof(Dictionary<string, object>)) return "D";
            return "o";
        }

        static Type ElementType(string tag)
        {
            switch (tag)
            {
                case "z": return typeof(bool);
                case "y": return typeof(byte);
                case "h": return typeof(short);
                case "i": return typeof(int);
                case "l": return typeof(long);
                case "f": return typeof(float);
                case "d": return typeof(double);
                case "s": return typeof(string);
                case "H": return typeof(WireTable);
                case "D": return typeof(Dictionary<string, object>);
                default: return typeof(object);
            }
        }

        public static JToken Encode(object v)
        {
            if (v == null) return JValue.CreateNull();
            if (v is bool) return Tag("z", new JValue((bool)v));
            if (v is byte) return Tag("y", new JValue((long)(byte)v));
            if (v is short) return Tag("h", new JValue((long)(short)v));
            if (v is int) return Tag("i", new JValue((long)(int)v));
            if (v is long) return Tag("l", new JValue((long)v));
            if (v is float) return Tag("f", new JValue((double)(float)v));
            if (v is double) return Tag("d", new JValue((double)v));
            if (v is string) return Tag("s", new JValue((string)v));
            if (v is byte[]) return Tag("by", new JValue(Convert.ToBase64String((byte[])v)));
            Type type = v.GetType();
            if (type.IsEnum)
            {
                object underlying = Convert.ChangeType(v, Enum.GetUnderlyingType(type));
                return new JArray("e", type.FullName, Encode(underlying));
            }
#if PHOTON_SERVER
            PhotonServer.EnumValue ev = v as PhotonServer.EnumValue;
            if (ev != null) return new JArray("e", ev.TypeName, Encode(ev.Value));
#endif
            WireTable table = v as WireTable;
            if (table != null)
            {
                JArray pairs = new JArray();
                foreach (KeyValuePair<object, object> kv in table)
                {
                    pairs.Add(new JArray(Encode(kv.Key), Encode(kv.Value)));
                }
                return Tag("H", pairs);
            }
            Dictionary<string, object> dso = v as Dictionary<string, object>;
            if (dso != null)
            {
                JObject o = new JObject();
                foreach (KeyValuePair<string, object> kv in dso) o[kv.Key] = Encode(kv.Value);
                return Tag("D", o);
            }
            Dictionary<string, string> dss = v as Dictionary<string, string>;
            if (dss != null)
            {
                JObject o = new JObject();
                foreach (KeyValuePair<string, string> kv in dss) o[kv.Key] = kv.Value;
                return Tag("S", o);
            }
            Array array = v as Array;
            if (array != null && array.Rank == 1)
            {
                JArray items = new JArray();
                foreach (object item in array) items.Add(Encode(item));
                return new JArray("A", ElementTag(type.GetElementType()), items);
            }
            throw new InvalidOperationException("Photon stand-in cannot serialize type " + type.FullName);
        }

        public static object Decode(JToken t)
        {
            if (t == null || t.Type == JTokenType.Null) return null;
            JArray a = (JArray)t;
            string tag = (string)a[0];
            switch (tag)
            {
                case "z": return (bool)a[1];
                case "y": return (byte)(long)a[1];
                case "h": return (short)(long)a[1];
                case "i": return (int)(long)a[1];
                case "l": return (long)a[1];
                case "f": return (float)(double)a[1];
                case "d": return (double)a[1];
                case "s": return (string)a[1];
                case "by": return Convert.FromBase64String((string)a[1]);
                case "e": return MakeEnum((string)a[1], Decode(a[2]));
                case "H":
                    {
                        WireTable table = new WireTable();
                        foreach (JToken pair in (JArray)a[1])
                        {
                            table[Decode(pair[0])] = Decode(pair[1]);
                        }
                        return table;
                    }
                case "D":
                    {
                        Dictionary<string, object> d = new Dictionary<string, object>();
                        foreach (JProperty prop in ((JObject)a[1]).Properties()) d[prop.Name] = Decode(prop.Value);
                        return d;
                    }
                case "S":
                    {
                        Dictionary<string, string> d = new Dictionary<string, string>();
                        foreach (JProperty prop in ((JObject)a[1]).Properties()) d[prop.Name] = (string)prop.Value;
                        return d;
                    }
                case "A":
                    {
                        JArray items = (JArray)a[2];
                        Array array = Array.CreateInstance(ElementType((string)a[1]), items.Count);
                        for (int i = 0; i < items.Count; i++) array.SetValue(Decode(items[i]), i);
                        return array;
                    }
            }
            throw new InvalidOperationException("Photon stand-in cannot read value tag " + tag);
        }

#if PHOTON_SERVER
        static object MakeEnum(string typeName, object value)
        {
            return new PhotonServer.EnumValue(typeName, value);
        }
#else
        static readonly Dictionary<string, Type> enumTypes = new Dictionary<string, Type>();

        // Enums keep their type when a loaded assembly defines it, else arrive as their number.
        static object MakeEnum(string typeName, object value)
        {
            Type type;
            lock (enumTypes)
            {
                if (!enumTypes.TryGetValue(typeName, out type))
                {
                    foreach (System.Reflection.Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(typeName, false);
                        if (type != null && type.IsEnum) break;
                        type = null;
                    }
                    if (type != null) enumTypes[typeName] = type;
                }
            }
            return type != null ? Enum.ToObject(type, value) : value;
        }
#endif
    }

    // One TCP connection carrying WireMessages; a reader thread hands each message (and the end) to callbacks.
    internal sealed class WireConnection
    {
        readonly TcpClient tcp;
        readonly StreamReader reader;
        readonly StreamWriter writer;
        readonly object sendLock = new object();
        volatile bool closed;

        public WireConnection(TcpClient tcp)
        {
            this.tcp = tcp;
            tcp.NoDelay = true;
            NetworkStream stream = tcp.GetStream();
            UTF8Encoding utf8 = new UTF8Encoding(false);
            reader = new StreamReader(stream, utf8);
            writer = new StreamWriter(stream, utf8);
            writer.NewLine = "\n";
        }

        public bool IsClosed { get { return closed; } }

        // onClosed gets null at a clean end of stream, the exception on a failure; nothing after a local Close().
        public void Start(Action<WireMessage> onMessage, Action<Exception> onClosed)
        {
            Thread thread = new Thread(() =>
            {
                Exception error = null;
                try
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.Length > 0) onMessage(PhotonWire.Read(line));
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }
                bool wasClosed = closed;
                Close();
                if (!wasClosed) onClosed(error);
            });
            thread.IsBackground = true;
            thread.Name = "PhotonWireReader";
            thread.Start();
        }

        public bool Send(WireMessage m)
        {
            string line = PhotonWire.Write(m);
            lock (sendLock)
            {
                if (closed) return false;
                try
                {
                    writer.WriteLine(line);
                    writer.Flush();
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public void Close()
        {
            closed = true;
            try { tcp.Close(); } catch (Exception) { }
        }
    }
}
