// Stand-in for the game's server, written for this repository: the asset host serves the files of
// a folder over http://127.0.0.1:PORT/, path for path, and hands /api/ requests to its Api. Every
// path asked for is kept in Paths, as it came.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;

namespace Server
{
    public class AssetHost
    {
        readonly HttpListener listener = new HttpListener();
        readonly string folder;
        public readonly Api Api = new Api();
        public readonly List<string> Paths = new List<string>();

        public AssetHost(int port, string folder)
        {
            this.folder = folder;
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                try
                {
                    Answer(context);
                }
                catch (Exception)
                {
                    // The client went away, or the host was stopped in the middle of the answer.
                }
            }
        }

        void Answer(HttpListenerContext context)
        {
            Paths.Add(context.Request.RawUrl);
            string local = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            if (local.StartsWith("api/"))
            {
                Api.Answer(context, local.Substring(4));
                return;
            }
            string path = Path.Combine(folder, local);
            var response = context.Response;
            if (File.Exists(path))
            {
                byte[] bytes = File.ReadAllBytes(path);
                response.ContentLength64 = bytes.Length;
                response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else
            {
                response.StatusCode = 404;
            }
            response.Close();
        }
    }
}
