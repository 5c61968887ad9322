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
            var host = new AssetHost(port, folder);
            string root = "http://127.0.0.1:" + port + "/";
            // What a first start finds: one piece of news, and one movie in the gallery.
            host.Api.News.Add(new { published = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), name = "Welcome", message = "The sample novel is out.", link = root, icon_link = root + "image/ev_sakuya_01.png" });
            host.Api.Specials.Add(new { name = "Opening", link = root + "movie/op.mp4", icon = root + "image/ev_sakuya_01.png" });
            host.Start();
            Console.WriteLine("Serving " + folder + " on http://127.0.0.1:" + port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
