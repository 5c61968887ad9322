// Stand-in for the game's server: `Server PORT [FOLDER]` serves FOLDER (by default the sample novel
// beside the program) on http://127.0.0.1:PORT/, and the API under /api/, until it is stopped.
using System;
using System.IO;
using System.Threading;

namespace Server
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            string folder = args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "novel");
            new AssetHost(port, folder).Start();
            Console.WriteLine("Serving " + folder + " on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
