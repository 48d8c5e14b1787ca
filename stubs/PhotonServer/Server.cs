// Stands in for Photon's master and game servers: connections, authentication, the lobby, rooms and their actors, properties and events.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ExitGames.Client.Photon;

namespace PhotonServer
{
    internal sealed class Peer
    {
        public int Id;
        public WireConnection Connection;
        public string Service = "game";
        public string UserId;
        public bool InLobby;
        public GameRoom Room;
        public int ActorNr;
        public readonly HashSet<string> Channels = new HashSet<string>();

        public override string ToString()
        {
            return "#" + Id + (UserId != null ? " '" + UserId + "'" : "");
        }
    }

    internal sealed class Actor
    {
        public int Nr;
        public string UserId;
        public string NickName = "";
        public PropTable Props = new PropTable();
        public Peer Peer;  // null while inactive

        public bool IsActive { get { return Peer != null; } }
    }

    // A room lives as long as it has actors, active or inactive (turn-based games are kept between sessions).
    internal sealed class GameRoom
    {
        public string Name;
        public byte MaxPlayers;
        public bool IsOpen = true;
        public bool IsVisible = true;
        public int PlayerTtl;
        public string[] ListedInLobby = new string[0];
        public PropTable Props = new PropTable();
        public SortedDictionary<int, Actor> Actors = new SortedDictionary<int, Actor>();
        public int ActorCounter;
        public int MasterClientId;

        public IEnumerable<Actor> Active { get { return Actors.Values.Where(a => a.IsActive); } }
        public bool IsLive { get { return Actors.Values.Any(a => a.IsActive); } }
        public bool IsFull { get { return MaxPlayers > 0 && Actors.Count >= MaxPlayers; } }

        public Actor ActorOf(string userId)
        {
            return Actors.Values.FirstOrDefault(a => a.UserId == userId);
        }
    }

    public partial class Server
    {
        private readonly object gate = new object();
        private readonly List<Peer> peers = new List<Peer>();
        private readonly Dictionary<string, GameRoom> rooms = new Dictionary<string, GameRoom>();
        private TcpListener listener;
        private int peerCounter;

        public int Port { get; private set; }

        // Listens on the loopback address; port 0 takes a free port. Returns the port.
        public int Start(int port)
        {
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            TcpListener acceptor = listener;
            Thread thread = new Thread(() => AcceptLoop(acceptor));
            thread.IsBackground = true;
            thread.Name = "PhotonServerAccept";
            thread.Start();
            Log("listening on 127.0.0.1:" + Port);
            return Port;
        }

        public void Stop()
        {
            if (listener == null) return;
            listener.Stop();
            listener = null;
            Peer[] open;
            lock (gate) open = peers.ToArray();
            foreach (Peer peer in open) peer.Connection.Close();
            Log("stopped");
        }

        private void AcceptLoop(TcpListener acceptor)
        {
            while (true)
            {
                TcpClient tcp;
                try
                {
                    tcp = acceptor.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                Peer peer = new Peer();
                peer.Connection = new WireConnection(tcp);
                lock (gate)
                {
                    peer.Id = ++peerCounter;
                    peers.Add(peer);
                }
                Log(peer + " connected from " + tcp.Client.RemoteEndPoint);
                peer.Connection.Start(m =>
                {
                    lock (gate) Handle(peer, m);
                }, error =>
                {
                    lock (gate) Closed(peer, error);
                });
            }
        }

        private static void Log(string line)
        {
            Console.WriteLine("[PhotonServer] " + line);
        }

        private void Closed(Peer peer, Exception error)
        {
            if (!peers.Remove(peer)) return;
            Log(peer + " disconnected" + (error != null ? " (" + error.Message + ")" : ""));
            if (peer.Room != null) LeaveRoom(peer, true);
            foreach (string channel in peer.Channels) Channel(channel).Subscribers.Remove(peer);
        }

        private void Handle(Peer peer, WireMessage m)
        {
            if (m.Kind == WireKind.Hello)
            {
                peer.Service = m.Service ?? "game";
                return;
            }
            if (m.Kind != WireKind.Operation) return;

            if (m.Code == Op.Authenticate)
            {
                Authenticate(peer, m);
                return;
            }
            if (peer.UserId == null)
            {
                Respond(peer, m.Code, Err.OperationNotAllowedInCurrentState, "Not authenticated.", null);
                return;
            }
            if (peer.Service == "chat")
            {
                HandleChat(peer, m);
                return;
            }
            switch (m.Code)
            {
                case Op.JoinLobby: JoinLobby(peer); break;
                case Op.CreateGame: CreateGame(peer, m); break;
                case Op.JoinGame: JoinGame(peer, m); break;
                case Op.Leave: Leave(peer, m); break;
                case Op.SetProperties: SetProperties(peer, m); break;
                case Op.RaiseEvent: RaiseEvent(peer, m); break;
                case Op.WebRpc: WebRpc(peer, m); break;
                default:
                    Log(peer + " unknown operation " + m.Code);
                    Respond(peer, m.Code, Err.InvalidOperation, "Operation not supported by the stand-in.", null);
                    break;
            }
        }

        private static void Respond(Peer peer, byte code, short returnCode, string debugMessage, Dictionary<byte, object> parameters)
        {
            peer.Connection.Send(new WireMessage
            {
                Kind = WireKind.Response,
                Code = code,
                ReturnCode = returnCode,
                DebugMessage = debugMessage,
                Parameters = parameters ?? new Dictionary<byte, object>()
            });
        }

        private static void SendEvent(Peer peer, byte code, Dictionary<byte, object> parameters)
        {
            peer.Connection.Send(new WireMessage { Kind = WireKind.Event, Code = code, Parameters = parameters });
        }

        private void Authenticate(Peer peer, WireMessage m)
        {
            string userId = m[Param.UserId] as string;
            if (string.IsNullOrEmpty(userId))
            {
                Log(peer + " authentication refused: no user id");
                Respond(peer, Op.Authenticate, Err.InvalidAuthentication, "Authentication needs a user id.", null);
                return;
            }
            peer.UserId = userId;
            Log(peer + " authenticated (" + peer.Service + ")");
            Respond(peer, Op.Authenticate, 0, null, new Dictionary<byte, object> { { Param.UserId, userId } });
        }

        // ---- lobby

        private void JoinLobby(Peer peer)
        {
            peer.InLobby = true;
            Respond(peer, Op.JoinLobby, 0, null, null);
            PropTable games = new PropTable();
            foreach (GameRoom room in rooms.Values)
            {
                if (IsListed(room)) games[room.Name] = LobbyEntry(room);
            }
            SendEvent(peer, Ev.GameList, new Dictionary<byte, object> { { Param.GameList, games } });
            Log(peer + " joined the lobby (" + games.Count + " rooms listed)");
        }

        private static bool IsListed(GameRoom room)
        {
            return room.IsVisible && room.IsLive;
        }

        private static PropTable LobbyEntry(GameRoom room)
        {
            PropTable entry = new PropTable();
            entry[Key.MaxPlayers] = room.MaxPlayers;
            entry[Key.IsOpen] = room.IsOpen;
            entry[Key.IsVisible] = room.IsVisible;
            entry[Key.PlayerCount] = (byte)room.Actors.Count;
            foreach (string key in room.ListedInLobby)
            {
                if (room.Props.ContainsKey(key)) entry[key] = room.Props[key];
            }
            return entry;
        }

        private void UpdateLobby(GameRoom room)
        {
            PropTable entry;
            if (rooms.ContainsKey(room.Name) && IsListed(room))
            {
                entry = LobbyEntry(room);
            }
            else
            {
                entry = new PropTable();
                entry[Key.Removed] = true;
            }
            PropTable games = new PropTable();
            games[room.Name] = entry;
            foreach (Peer peer in peers.Where(p => p.InLobby))
            {
                SendEvent(peer, Ev.GameListUpdate, new Dictionary<byte, object> { { Param.GameList, games } });
            }
        }

        // ---- rooms

        private void CreateGame(Peer peer, WireMessage m)
        {
            string name = (m[Param.RoomName] as string) ?? Guid.NewGuid().ToString();
            if (peer.Room != null)
            {
                Refuse(peer, m.Code, name, Err.OperationNotAllowedInCurrentState, "Already in a room.");
                return;
            }
            if (rooms.ContainsKey(name))
            {
                Refuse(peer, m.Code, name, Err.GameIdAlreadyExists, "A game with the specified id already exist.");
                return;
            }
            GameRoom room = new GameRoom { Name = name };
            PropTable gameProperties = m[Param.GameProperties] as PropTable;
            if (gameProperties != null) ApplyRoomProperties(room, gameProperties);
            room.PlayerTtl = m[Param.PlayerTTL] is int ? (int)m[Param.PlayerTTL] : 0;
            rooms[name] = room;
            Actor actor = new Actor { Nr = ++room.ActorCounter, UserId = peer.UserId };
            room.Actors[actor.Nr] = actor;
            Log(peer + " created room '" + name + "' (max " + room.MaxPlayers + ", PlayerTtl " + room.PlayerTtl + ")");
            EnterRoom(peer, room, actor, m, Op.CreateGame);
        }

        private void JoinGame(Peer peer, WireMessage m)
        {
            string name = m[Param.RoomName] as string;
            bool rejoinOnly = m[Param.JoinMode] is byte && (byte)m[Param.JoinMode] == 3;
            GameRoom room;
            if (peer.Room != null)
            {
                Refuse(peer, m.Code, name, Err.OperationNotAllowedInCurrentState, "Already in a room.");
                return;
            }
            if (name == null || !rooms.TryGetValue(name, out room))
            {
                Refuse(peer, m.Code, name, Err.GameDoesNotExist, "Game does not exist");
                return;
            }
            // The same user gets the same actor back (the game creates its rooms with CheckUserOnJoin).
            Actor actor = room.ActorOf(peer.UserId);
            if (actor != null)
            {
                if (actor.IsActive)
                {
                    Refuse(peer, m.Code, name, Err.JoinFailedFoundActiveJoiner, "Found an active actor with the same user id.");
                    return;
                }
            }
            else
            {
                if (rejoinOnly)
                {
                    Refuse(peer, m.Code, name, Err.JoinFailedWithRejoinerNotFound, "Rejoin failed: the user was never in this room.");
                    return;
                }
                if (!room.IsOpen)
                {
                    Refuse(peer, m.Code, name, Err.GameClosed, "Game closed");
                    return;
                }
                if (room.IsFull)
                {
                    Refuse(peer, m.Code, name, Err.GameFull, "Game full");
                    return;
                }
                actor = new Actor { Nr = ++room.ActorCounter, UserId = peer.UserId };
                room.Actors[actor.Nr] = actor;
            }
            Log(peer + " joined room '" + name + "' as actor " + actor.Nr + (rejoinOnly ? " (rejoin)" : ""));
            EnterRoom(peer, room, actor, m, Op.JoinGame);
        }

        private void Refuse(Peer peer, byte code, string roomName, short error, string message)
        {
            Log(peer + " " + (code == Op.CreateGame ? "create" : "join") + " '" + roomName + "' refused: " + message);
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            if (roomName != null) parameters[Param.RoomName] = roomName;
            Respond(peer, code, error, message, parameters);
        }

        private void EnterRoom(Peer peer, GameRoom room, Actor actor, WireMessage m, byte code)
        {
            peer.InLobby = false;
            peer.Room = room;
            peer.ActorNr = actor.Nr;
            actor.Peer = peer;
            PropTable playerProperties = m[Param.PlayerProperties] as PropTable;
            if (playerProperties != null) ApplyActorProperties(actor, playerProperties);

            Actor master;
            if (!room.Actors.TryGetValue(room.MasterClientId, out master) || !master.IsActive)
            {
                room.MasterClientId = room.Active.First().Nr;
            }

            PropTable allActors = new PropTable();
            foreach (Actor a in room.Actors.Values) allActors[a.Nr] = ActorEntry(a);
            int[] actorList = room.Actors.Keys.ToArray();

            Dictionary<byte, object> response = new Dictionary<byte, object>();
            response[Param.RoomName] = room.Name;
            response[Param.ActorNr] = actor.Nr;
            response[Param.GameProperties] = GameProperties(room);
            response[Param.PlayerProperties] = allActors;
            response[Param.ActorList] = actorList;
            Respond(peer, code, 0, null, response);

            foreach (Actor a in room.Active)
            {
                Dictionary<byte, object> join = new Dictionary<byte, object>();
                join[Param.ActorNr] = actor.Nr;
                join[Param.PlayerProperties] = ActorEntry(actor);
                join[Param.ActorList] = actorList;
                SendEvent(a.Peer, Ev.Join, join);
            }
            UpdateLobby(room);
        }

        private static PropTable GameProperties(GameRoom room)
        {
            PropTable properties = new PropTable();
            foreach (KeyValuePair<object, object> kv in room.Props) properties[kv.Key] = kv.Value;
            properties[Key.MaxPlayers] = room.MaxPlayers;
            properties[Key.IsOpen] = room.IsOpen;
            properties[Key.IsVisible] = room.IsVisible;
            properties[Key.PropsListedInLobby] = room.ListedInLobby;
            properties[Key.MasterClientId] = room.MasterClientId;
            return properties;
        }

        private static PropTable ActorEntry(Actor actor)
        {
            PropTable entry = new PropTable();
            foreach (KeyValuePair<object, object> kv in actor.Props) entry[kv.Key] = kv.Value;
            entry[Key.PlayerName] = actor.NickName;
            entry[Key.IsInactive] = !actor.IsActive;
            return entry;
        }

        private void Leave(Peer peer, WireMessage m)
        {
            if (peer.Room == null)
            {
                Respond(peer, Op.Leave, Err.OperationNotAllowedInCurrentState, "Not in a room.", null);
                return;
            }
            bool becomeInactive = m[Param.IsInactive] is bool && (bool)m[Param.IsInactive];
            Respond(peer, Op.Leave, 0, null, new Dictionary<byte, object> { { Param.RoomName, peer.Room.Name } });
            LeaveRoom(peer, becomeInactive);
        }

        // Leaving as inactive keeps the actor (PlayerTtl); leaving for good removes it. Rooms without actors end.
        private void LeaveRoom(Peer peer, bool becomeInactive)
        {
            GameRoom room = peer.Room;
            Actor actor = room.Actors[peer.ActorNr];
            peer.Room = null;
            peer.ActorNr = 0;
            actor.Peer = null;
            bool inactive = becomeInactive && room.PlayerTtl != 0;
            if (!inactive) room.Actors.Remove(actor.Nr);

            int oldMaster = room.MasterClientId;
            Actor newMaster = room.Active.FirstOrDefault();
            if (oldMaster == actor.Nr && newMaster != null) room.MasterClientId = newMaster.Nr;

            Log(peer + " left room '" + room.Name + "' as actor " + actor.Nr + (inactive ? " (inactive)" : " (for good)"));
            foreach (Actor a in room.Active)
            {
                Dictionary<byte, object> leave = new Dictionary<byte, object>();
                leave[Param.ActorNr] = actor.Nr;
                leave[Param.IsInactive] = inactive;
                if (room.MasterClientId != oldMaster) leave[Param.MasterClientId] = room.MasterClientId;
                SendEvent(a.Peer, Ev.Leave, leave);
            }
            if (room.Actors.Count == 0)
            {
                rooms.Remove(room.Name);
                Log("room '" + room.Name + "' ended (no actors left)");
            }
            UpdateLobby(room);
        }

        // ---- properties

        private void SetProperties(Peer peer, WireMessage m)
        {
            GameRoom room = peer.Room;
            PropTable properties = m[Param.Properties] as PropTable;
            if (room == null || properties == null)
            {
                Respond(peer, Op.SetProperties, Err.OperationNotAllowedInCurrentState, "Not in a room.", null);
                return;
            }
            int target = m[Param.ActorNr] is int ? (int)m[Param.ActorNr] : 0;
            PropTable expected = m[Param.ExpectedValues] as PropTable;
            bool cas = expected != null && expected.Count > 0;
            Actor targetActor = null;
            if (target > 0 && !room.Actors.TryGetValue(target, out targetActor))
            {
                Respond(peer, Op.SetProperties, Err.InvalidOperation, "No actor " + target + " in the room.", null);
                return;
            }

            if (cas)
            {
                foreach (KeyValuePair<object, object> kv in expected)
                {
                    object current = targetActor != null ? ActorValue(targetActor, kv.Key) : RoomValue(room, kv.Key);
                    if (!Values.Same(current, kv.Value))
                    {
                        string message = string.Format("CAS update failed: property='{0}' has value='{1}'", kv.Key, Values.Show(current));
                        Log(peer + " set properties in '" + room.Name + "' refused: " + message);
                        Respond(peer, Op.SetProperties, Err.InvalidOperation, message, null);
                        return;
                    }
                }
            }

            if (targetActor != null) ApplyActorProperties(targetActor, properties);
            else ApplyRoomProperties(room, properties);
            Log(peer + " set " + (targetActor != null ? "actor " + target : "room") + " properties in '" + room.Name + "': "
                + string.Join(", ", properties.Select(kv => kv.Key + "=" + Values.Show(kv.Value)).ToArray()) + (cas ? " (checked)" : ""));
            Respond(peer, Op.SetProperties, 0, null, null);

            // With expected values the sender has not cached the change: it gets the event too.
            foreach (Actor a in room.Active)
            {
                if (a.Peer == peer && !cas) continue;
                Dictionary<byte, object> changed = new Dictionary<byte, object>();
                changed[Param.TargetActorNr] = target;
                changed[Param.Properties] = properties;
                changed[Param.ActorNr] = peer.ActorNr;
                SendEvent(a.Peer, Ev.PropertiesChanged, changed);
            }
            if (targetActor == null) UpdateLobby(room);
        }

        private static object RoomValue(GameRoom room, object key)
        {
            if (key is byte)
            {
                switch ((byte)key)
                {
                    case Key.MaxPlayers: return room.MaxPlayers;
                    case Key.IsOpen: return room.IsOpen;
                    case Key.IsVisible: return room.IsVisible;
                    case Key.MasterClientId: return room.MasterClientId;
                }
                return null;
            }
            return room.Props.Get(key);
        }

        private static object ActorValue(Actor actor, object key)
        {
            if (key is byte && (byte)key == Key.PlayerName) return actor.NickName;
            return actor.Props.Get(key);
        }

        private static void ApplyRoomProperties(GameRoom room, PropTable properties)
        {
            foreach (KeyValuePair<object, object> kv in properties)
            {
                if (kv.Key is byte)
                {
                    switch ((byte)kv.Key)
                    {
                        case Key.MaxPlayers: room.MaxPlayers = (byte)kv.Value; break;
                        case Key.IsOpen: room.IsOpen = (bool)kv.Value; break;
                        case Key.IsVisible: room.IsVisible = (bool)kv.Value; break;
                        case Key.PropsListedInLobby: room.ListedInLobby = (string[])kv.Value ?? new string[0]; break;
                    }
                }
                else if (kv.Key is string)
                {
                    if (kv.Value == null) room.Props.Remove(kv.Key);
                    else room.Props[kv.Key] = kv.Value;
                }
            }
        }

        private static void ApplyActorProperties(Actor actor, PropTable properties)
        {
            foreach (KeyValuePair<object, object> kv in properties)
            {
                if (kv.Key is byte && (byte)kv.Key == Key.PlayerName)
                {
                    actor.NickName = (string)kv.Value ?? "";
                }
                else if (kv.Key is string)
                {
                    if (kv.Value == null) actor.Props.Remove(kv.Key);
                    else actor.Props[kv.Key] = kv.Value;
                }
            }
        }

        // ---- events

        private void RaiseEvent(Peer peer, WireMessage m)
        {
            GameRoom room = peer.Room;
            if (room == null)
            {
                Respond(peer, Op.RaiseEvent, Err.OperationNotAllowedInCurrentState, "Not in a room.", null);
                return;
            }
            byte code = (byte)m[Param.Code];
            byte receivers = m[Param.ReceiverGroup] is byte ? (byte)m[Param.ReceiverGroup] : (byte)0;
            List<Actor> targets = room.Active.Where(a => receivers == 1 || a.Peer != peer).ToList();
            foreach (Actor a in targets)
            {
                Dictionary<byte, object> parameters = new Dictionary<byte, object>();
                if (m.Parameters.ContainsKey(Param.Data)) parameters[Param.Data] = m[Param.Data];
                parameters[Param.ActorNr] = peer.ActorNr;
                SendEvent(a.Peer, code, parameters);
            }
            Log(peer + " raised event " + code + " in '" + room.Name + "' to " + targets.Count + " actor(s)");
        }
    }
}
