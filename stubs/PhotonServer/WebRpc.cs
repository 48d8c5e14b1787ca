// Stands in for the web service behind Photon's WebRPC calls (the game's cloud code): game lists, details, deletion, notifications, global chat archive.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace PhotonServer
{
    public partial class Server
    {
        private const int GlobalChatArchiveSize = 100;

        private readonly List<KeyValuePair<long, Dictionary<string, object>>> globalChatArchive = new List<KeyValuePair<long, Dictionary<string, object>>>();

        private void WebRpc(Peer peer, WireMessage m)
        {
            string name = m[Param.UriPath] as string;
            IDictionary args = m[Param.WebRpcParameters] as IDictionary;
            Dictionary<string, object> data = null;
            string error = null;
            switch (name)
            {
                case "GetGameList":
                    data = GameList(peer.UserId, false);
                    break;
                case "GetOpenGameList":
                    data = GameList(peer.UserId, true);
                    break;
                case "GetGameDetails":
                    data = GameDetails(Arg(args, "GameId"), out error);
                    break;
                case "DeleteGame":
                    DeleteGame(peer.UserId, Arg(args, "GameId"));
                    break;
                case "SendNotif":
                    {
                        Dictionary<string, object> result = new Dictionary<string, object>();
                        result["GameId"] = Arg(args, "GameId");
                        result["ActorNr"] = Arg(args, "ActorNr");
                        result["NotType"] = Arg(args, "NotType");
                        data = new Dictionary<string, object> { { "Result", result } };
                    }
                    break;
                case "SetEmailNewsEnabled":
                    break;
                case "ArchieveGlobalChatMessage":
                    {
                        long time;
                        long.TryParse(Arg(args, "t"), out time);
                        Dictionary<string, object> message = new Dictionary<string, object>();
                        message["n"] = Arg(args, "n");
                        message["m"] = Arg(args, "m");
                        globalChatArchive.Add(new KeyValuePair<long, Dictionary<string, object>>(time, message));
                        while (globalChatArchive.Count > GlobalChatArchiveSize) globalChatArchive.RemoveAt(0);
                    }
                    break;
                case "GetGlobalChatHistory":
                    if (globalChatArchive.Count > 0)
                    {
                        data = new Dictionary<string, object>();
                        foreach (KeyValuePair<long, Dictionary<string, object>> entry in globalChatArchive)
                        {
                            data[entry.Key.ToString()] = entry.Value;
                        }
                    }
                    break;
                default:
                    Log(peer + " WebRPC '" + name + "' unknown");
                    Respond(peer, Op.WebRpc, Err.ExternalHttpCallFailed, "WebRPC '" + name + "' is not known to the stand-in.",
                        new Dictionary<byte, object> { { Param.UriPath, name } });
                    return;
            }

            Dictionary<byte, object> response = new Dictionary<byte, object>();
            response[Param.UriPath] = name;
            response[Param.WebRpcReturnCode] = (byte)(error == null ? 0 : 1);
            if (error != null) response[Param.WebRpcReturnMessage] = error;
            if (data != null) response[Param.WebRpcParameters] = data;
            Log(peer + " WebRPC " + name + FormatArgs(args) + (error != null ? " failed: " + error : data != null ? " -> " + data.Count + " entr" + (data.Count == 1 ? "y" : "ies") : ""));
            Respond(peer, Op.WebRpc, 0, null, response);
        }

        private static string Arg(IDictionary args, string key)
        {
            return args != null && args.Contains(key) && args[key] != null ? args[key].ToString() : null;
        }

        private static string FormatArgs(IDictionary args)
        {
            if (args == null || args.Count == 0) return "";
            List<string> parts = new List<string>();
            foreach (DictionaryEntry entry in args) parts.Add(entry.Key + "=" + entry.Value);
            return " {" + string.Join(", ", parts.ToArray()) + "}";
        }

        // Saved games of the user (the rooms it has an actor in), or the open rooms it could join:
        // { roomName: { "ActorNr": int (0 = not a member), "Properties": {custom room properties}, "MaxPlayers": int, "PlayerCount": int } }
        private Dictionary<string, object> GameList(string userId, bool open)
        {
            Dictionary<string, object> games = new Dictionary<string, object>();
            foreach (GameRoom room in rooms.Values)
            {
                Actor actor = room.ActorOf(userId);
                if (open ? (actor != null || !room.IsOpen || !room.IsVisible || room.IsFull) : actor == null) continue;
                Dictionary<string, object> properties = new Dictionary<string, object>();
                foreach (KeyValuePair<object, object> kv in room.Props) properties[(string)kv.Key] = kv.Value;
                Dictionary<string, object> game = new Dictionary<string, object>();
                game["ActorNr"] = actor != null ? actor.Nr : 0;
                game["Properties"] = properties;
                game["MaxPlayers"] = (int)room.MaxPlayers;
                game["PlayerCount"] = room.Actors.Count;
                games[room.Name] = game;
            }
            return games.Count > 0 ? games : null;
        }

        // { "Actors": { "<nr>": { "UserId", "NickName", "IsInactive" } }, "State": { "DebugInfo": { "t": int } } }
        private Dictionary<string, object> GameDetails(string gameId, out string error)
        {
            GameRoom room;
            error = null;
            if (gameId == null || !rooms.TryGetValue(gameId, out room))
            {
                error = "Game '" + gameId + "' not found.";
                return null;
            }
            Dictionary<string, object> actors = new Dictionary<string, object>();
            foreach (Actor actor in room.Actors.Values)
            {
                Dictionary<string, object> entry = new Dictionary<string, object>();
                entry["UserId"] = actor.UserId;
                entry["NickName"] = actor.NickName;
                entry["IsInactive"] = !actor.IsActive;
                actors[actor.Nr.ToString()] = entry;
            }
            Dictionary<string, object> debugInfo = new Dictionary<string, object>();
            if (room.Props.ContainsKey("t")) debugInfo["t"] = room.Props["t"];
            Dictionary<string, object> state = new Dictionary<string, object> { { "DebugInfo", debugInfo } };
            return new Dictionary<string, object> { { "Actors", actors }, { "State", state } };
        }

        // Drops the user's inactive actor, so the game leaves its saved-games list; a room without actors ends.
        private void DeleteGame(string userId, string gameId)
        {
            GameRoom room;
            if (gameId == null || !rooms.TryGetValue(gameId, out room)) return;
            Actor actor = room.ActorOf(userId);
            if (actor == null || actor.IsActive) return;
            room.Actors.Remove(actor.Nr);
            if (room.Actors.Count == 0)
            {
                rooms.Remove(room.Name);
                Log("room '" + room.Name + "' ended (no actors left)");
            }
            UpdateLobby(room);
        }
    }
}
