// Starts the stand-in for the game's HTTP server (json.php): GameServer [port] [min-version] [latest-version]
using System;
using System.Threading;

namespace GameServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            var server = new GameServer();
            if (args.Length > 1)
            {
                server.MinVersion = Version.Parse(args[1]);
            }
            if (args.Length > 2)
            {
                server.LatestVersion = Version.Parse(args[2]);
            }
            server.Start(port);
            Console.Error.WriteLine("game server stand-in listening on port {0}", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
