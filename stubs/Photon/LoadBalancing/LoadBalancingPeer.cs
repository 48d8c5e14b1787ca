// Stands in for Photon's LoadBalancingPeer: the connection under a client, here one TCP line connection to the PhotonServer stand-in.
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace ExitGames.Client.Photon.LoadBalancing
{
    public class LoadBalancingPeer
    {
        private readonly Queue<object> incoming = new Queue<object>();
        private WireConnection connection;

        public byte QuickResendAttempts { get; set; }
        public int SentCountAllowance { get; set; }
        public bool CrcEnabled { get; set; }
        public int ResentReliableCommands { get { return 0; } }

        internal string ServerAddress { get { return PeerAddress.Get(); } }
        internal bool IsOpen { get { return connection != null && !connection.IsClosed; } }

        // Messages go out at once; this only reports whether anything could be sent.
        public bool SendOutgoingCommands()
        {
            return false;
        }

        public void StopThread()
        {
            Close();
        }

        // Opens the connection; the outcome arrives through Dequeue as a StatusCode.
        internal void Open(string service)
        {
            Close();
            string host;
            int port;
            PeerAddress.Split(ServerAddress, out host, out port);
            WireConnection opened;
            try
            {
                opened = new WireConnection(new TcpClient(host, port));
            }
            catch (Exception)
            {
                Enqueue(StatusCode.ExceptionOnConnect);
                Enqueue(StatusCode.Disconnect);
                return;
            }
            connection = opened;
            connection.Send(new WireMessage { Kind = WireKind.Hello, Service = service });
            Enqueue(StatusCode.Connect);
            opened.Start(m => { if (!opened.IsClosed) Enqueue(m); }, error =>
            {
                Enqueue(error == null ? StatusCode.DisconnectByServerLogic : StatusCode.ExceptionOnReceive);
                Enqueue(StatusCode.Disconnect);
            });
        }

        internal bool Send(byte operationCode, Dictionary<byte, object> parameters)
        {
            if (!IsOpen) return false;
            return connection.Send(new WireMessage { Kind = WireKind.Operation, Code = operationCode, Parameters = parameters });
        }

        internal void Close()
        {
            if (connection != null)
            {
                connection.Close();
                connection = null;
            }
            lock (incoming) incoming.Clear();
        }

        internal void Enqueue(object item)
        {
            lock (incoming) incoming.Enqueue(item);
        }

        internal bool TryDequeue(out object item)
        {
            lock (incoming)
            {
                item = incoming.Count > 0 ? incoming.Dequeue() : null;
                return item != null;
            }
        }
    }

    // Where the server stand-in listens: env PHOTON_SERVER as host:port, whatever address the game names.
    internal static class PeerAddress
    {
        public static string Get()
        {
            string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            return string.IsNullOrEmpty(address) ? "127.0.0.1:5055" : address;
        }

        public static void Split(string address, out string host, out int port)
        {
            int colon = address.LastIndexOf(':');
            host = colon > 0 ? address.Substring(0, colon) : address;
            port = colon > 0 ? int.Parse(address.Substring(colon + 1)) : 5055;
        }
    }
}
