// Part of the Unity engine stand-in: WWW fetches with HttpClient in the background and reads
// file:// URLs from disk.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task task;
        byte[] data;
        string errorText;
        Texture2D textureField;

        public string url { get; private set; }

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Fetch(url));
        }

        async Task Fetch(string url)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    string path = Uri.UnescapeDataString(new Uri(url).LocalPath);
                    data = File.ReadAllBytes(path);
                    return;
                }
                using (var response = await client.GetAsync(url).ConfigureAwait(false))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode)
                    {
                        errorText = (int)response.StatusCode + " " + response.ReasonPhrase;
                        data = body;
                        return;
                    }
                    data = body;
                }
            }
            catch (Exception e)
            {
                errorText = e.InnerException?.Message ?? e.Message;
                data = new byte[0];
            }
        }

        public bool isDone { get { return task.IsCompleted; } }
        public float progress { get { return isDone ? 1f : 0f; } }

        void Wait() { task.Wait(); }

        public string error { get { Wait(); return errorText; } }
        public byte[] bytes { get { Wait(); return data ?? new byte[0]; } }

        public string text
        {
            get
            {
                var b = bytes;
                bool bom = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF;
                return bom ? Encoding.UTF8.GetString(b, 3, b.Length - 3) : Encoding.UTF8.GetString(b);
            }
        }

        public Texture2D texture
        {
            get
            {
                if (textureField == null)
                {
                    textureField = new Texture2D(2, 2);
                    textureField.LoadImage(bytes);
                }
                return textureField;
            }
        }

        public void Dispose() { }
    }
}
