// Stand-in for the product's web service (account, device, records, sharing, reports, update
// check) and the chat service's QR sign-in, so the program can run without the real hosts.
// Start it, then set StandInHost in ElriRia.exe.config to the address it prints.
using System;
using System.Threading;

namespace ServiceStub
{
    internal static class Program
    {
        /// <summary>
        /// ServiceStub.exe [--port 5080] [--version 1.0.0] [--package update.zip] [--account phone:password]... [--asr-key key]
        /// </summary>
        private static void Main(string[] args)
        {
            string port = "5080";
            Service service = new Service();
            string asrKey = "YOUR_SECRET_KEY";
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port": port = args[i + 1]; break;
                    case "--version": service.Version = args[i + 1]; break;
                    case "--package": service.PackagePath = args[i + 1]; break;
                    case "--asr-key": asrKey = args[i + 1]; break;
                    case "--account":
                        string[] pair = args[i + 1].Split(new[] { ':' }, 2);
                        service.AddAccount(pair[0], pair.Length > 1 ? pair[1] : "");
                        break;
                }
            }
            StandInServer server = new StandInServer("http://127.0.0.1:" + port + "/");
            server.Handlers.Add(service.Handle);
            server.Handlers.Add(new AsrStandIn(asrKey).Handle);
            server.Start();
            Console.WriteLine("Service stand-in on http://127.0.0.1:{0} (version {1}); Ctrl+C stops it.", port, service.Version);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
