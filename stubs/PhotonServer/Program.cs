// Stands in for Photon's server processes: starts the PhotonServer stand-in on the given port (default 5055) and runs until killed.
using System;
using System.Threading;

namespace PhotonServer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 5055;
            string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
            if (args.Length > 0)
            {
                port = int.Parse(args[0]);
            }
            else if (!string.IsNullOrEmpty(address) && address.LastIndexOf(':') > 0)
            {
                port = int.Parse(address.Substring(address.LastIndexOf(':') + 1));
            }

            Server server = new Server();
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            server.Start(port);
            stop.WaitOne();
            server.Stop();
            return 0;
        }
    }
}
