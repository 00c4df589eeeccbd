// Stand-in for the game's MGS server: the console start. Arguments: port [--revision R] [--leaderboard NAME]...
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;

namespace MobileGameServices.Server
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int port = 7480;
            string revision = null;
            List<string> leaderboards = new List<string>();
            for (int i = 0; i < args.Length; ++i)
            {
                if (args[i] == "--revision" && i + 1 < args.Length)
                {
                    revision = args[++i];
                }
                else if (args[i] == "--leaderboard" && i + 1 < args.Length)
                {
                    leaderboards.Add(args[++i]);
                }
                else if (!int.TryParse(args[i], NumberStyles.None, CultureInfo.InvariantCulture, out port))
                {
                    Console.Error.WriteLine("usage: MGSServer [port] [--revision R] [--leaderboard NAME]...");
                    return 2;
                }
            }
            if (leaderboards.Count == 0)
            {
                leaderboards.Add("Ranked");
            }
            using (MGSServer server = new MGSServer(port, revision, leaderboards))
            {
                server.Log = Console.Out;
                server.Start();
                Console.WriteLine("MGS server on " + server.BaseUrl + ", leaderboards: " + string.Join(", ", leaderboards));
                ManualResetEvent stop = new ManualResetEvent(false);
                Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
                stop.WaitOne();
            }
            return 0;
        }
    }
}
