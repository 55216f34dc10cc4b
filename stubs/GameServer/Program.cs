// Plain stand-in for the game's server: dotnet run --project stubs/GameServer -- <port> <player file>
using System;
using System.Threading;

namespace StandIn
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("usage: GameServer <port> <player file>");
                return 2;
            }
            GameServer server = new GameServer(args[1]);
            int port = server.Start(int.Parse(args[0]));
            Console.WriteLine("game server on 127.0.0.1:" + port);
            Console.Out.Flush();
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
