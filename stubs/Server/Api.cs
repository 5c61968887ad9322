// Stand-in for the game's server, written for this repository: the API that
// LanmeTia.Networking.NovelAPI calls, under /api/CALL beside the asset files. The query holds
// user_id, novel_id, version and the call's own values; the answer is JSON from this object's
// state, which a test or the program may set. Every request is kept in Requests, with its call's
// name under "call".
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace Server
{
    public class Api
    {
        public class Comment
        {
            public int comment_id { get; set; }
            public string scenario_id { get; set; }
            public int word_id { get; set; }
            public string body { get; set; }
            public string style { get; set; }
        }

        // An app older than this version is told to update.
        public string RequiredVersion = "1.0";
        public int ProgressLimit = 4;
        public readonly List<object> News = new List<object>();
        public readonly List<object> Items = new List<object>();
        public readonly List<object> Specials = new List<object>();
        public readonly HashSet<string> Users = new HashSet<string>();
        public readonly List<Comment> Comments = new List<Comment>();
        public readonly HashSet<int> Muted = new HashSet<int>();
        public readonly List<NameValueCollection> Requests = new List<NameValueCollection>();

        public void Answer(HttpListenerContext context, string call)
        {
            var q = new NameValueCollection(context.Request.QueryString) { { "call", call } };
            Requests.Add(q);
            object answer = string.IsNullOrEmpty(q["user_id"]) ? null : Reply(q, call);
            var response = context.Response;
            response.StatusCode = answer == null ? 400 : 200;
            byte[] bytes = Encoding.UTF8.GetBytes(answer == null ? "refused: " + call : JsonSerializer.Serialize(answer));
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.Close();
        }

        object Reply(NameValueCollection q, string call)
        {
            switch (call)
            {
                case "register":
                    return new { first = Users.Add(q["user_id"]), update = Older(q) };
                case "start":
                    return new { update = Older(q), progress_limit = ProgressLimit, news = News };
                case "comment":
                    return new { comment = Comments.Where(c => c.scenario_id == q["scenario_id"] && !Muted.Contains(c.comment_id)) };
                case "send_comment":
                    Comments.Add(new Comment { comment_id = Comments.Count + 1, scenario_id = q["scenario_id"], word_id = int.Parse(q["word_id"]), body = q["body"], style = q["style"] });
                    return new { };
                case "mute_comment":
                    Muted.Add(int.Parse(q["comment_id"]));
                    return new { };
                case "special":
                    return new { special = Specials };
                case "purchase_list":
                    return new { items = Items };
                case "resume": case "notification_id": case "hardware": case "push_enable": case "read": case "contact":
                    return new { };
                default:
                    // "purchase" too: no store receipt is ever valid, as the store sells nothing.
                    return null;
            }
        }

        bool Older(NameValueCollection q)
        {
            return new Version(q["version"]) < new Version(RequiredVersion);
        }
    }
}
