using System;
using System.Threading;

namespace PelteDex.StandInServer
{
    /// <summary>
    /// PelteDex.StandInServer [PORT]            serves on http://127.0.0.1:PORT (default 8085) until killed
    /// PelteDex.StandInServer nutrition-db FILE writes a nutrition database from the stand-in's USDA data
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length == 2 && args[0] == "nutrition-db")
            {
                UsdaData.Load().WriteNutritionDatabase(args[1]);
                Console.WriteLine("Wrote {0}", args[1]);
                return 0;
            }

            int port = args.Length > 0 ? int.Parse(args[0]) : 8085;
            StandInServer server = StandInServer.Start(port);
            Console.WriteLine("Stand-in hosts answer at {0}", server.BaseAddress);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
