// Stands in for Photon's chat server: authentication, channels with their history, publishing to the subscribers.
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace PhotonServer
{
    internal sealed class ChatChannel
    {
        public readonly List<string> Senders = new List<string>();
        public readonly List<object> Messages = new List<object>();
        public readonly HashSet<Peer> Subscribers = new HashSet<Peer>();
    }

    public partial class Server
    {
        private const int ChannelHistorySize = 100;

        private readonly Dictionary<string, ChatChannel> channels = new Dictionary<string, ChatChannel>();

        private ChatChannel Channel(string name)
        {
            ChatChannel channel;
            if (!channels.TryGetValue(name, out channel))
            {
                channel = new ChatChannel();
                channels[name] = channel;
            }
            return channel;
        }

        private void HandleChat(Peer peer, WireMessage m)
        {
            switch (m.Code)
            {
                case Op.ChatSubscribe:
                    Subscribe(peer, (string[])m[Param.ChatChannels], m[Param.ChatHistoryLength] is int ? (int)m[Param.ChatHistoryLength] : 0);
                    break;
                case Op.ChatPublish:
                    Publish(peer, (string)m[Param.ChatChannel], m[Param.ChatMessage]);
                    break;
                default:
                    Log(peer + " unknown chat operation " + m.Code);
                    Respond(peer, m.Code, Err.InvalidOperation, "Operation not supported by the stand-in.", null);
                    break;
            }
        }

        // History: 0 none, -1 all, else that many of the latest messages.
        private void Subscribe(Peer peer, string[] names, int historyLength)
        {
            foreach (string name in names)
            {
                Channel(name).Subscribers.Add(peer);
                peer.Channels.Add(name);
            }
            Dictionary<byte, object> subscribed = new Dictionary<byte, object>();
            subscribed[Param.ChatChannels] = names;
            subscribed[Param.ChatSubscribeResults] = names.Select(n => true).ToArray();
            SendEvent(peer, Ev.ChatSubscribe, subscribed);
            Log(peer + " subscribed to " + string.Join(", ", names));

            if (historyLength == 0) return;
            foreach (string name in names)
            {
                ChatChannel channel = Channel(name);
                int count = historyLength < 0 ? channel.Messages.Count : System.Math.Min(historyLength, channel.Messages.Count);
                if (count == 0) continue;
                int first = channel.Messages.Count - count;
                SendEvent(peer, Ev.ChatMessages, Messages(name, channel.Senders.GetRange(first, count).ToArray(), channel.Messages.GetRange(first, count).ToArray()));
            }
        }

        private void Publish(Peer peer, string name, object message)
        {
            ChatChannel channel = Channel(name);
            channel.Senders.Add(peer.UserId);
            channel.Messages.Add(message);
            if (channel.Messages.Count > ChannelHistorySize)
            {
                channel.Senders.RemoveAt(0);
                channel.Messages.RemoveAt(0);
            }
            foreach (Peer subscriber in channel.Subscribers)
            {
                SendEvent(subscriber, Ev.ChatMessages, Messages(name, new[] { peer.UserId }, new[] { message }));
            }
            Log(peer + " published to " + name + " (" + channel.Subscribers.Count + " subscriber(s))");
        }

        private static Dictionary<byte, object> Messages(string channel, string[] senders, object[] messages)
        {
            Dictionary<byte, object> parameters = new Dictionary<byte, object>();
            parameters[Param.ChatChannel] = channel;
            parameters[Param.ChatSenders] = senders;
            parameters[Param.ChatMessages] = messages;
            return parameters;
        }
    }
}
