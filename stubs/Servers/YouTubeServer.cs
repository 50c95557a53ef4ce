// Stands in for the YouTube Data API v3 (www.googleapis.com/youtube/v3), the `videos` list call that the YouTube
// provider (015) makes: id (comma-separated), part (which of snippet, statistics, contentDetails... to return),
// fields (partial answer: items(a,b(c,d),e/f)) and key (checked). It answers from video resources given at start
// in a JSON file (an array of YouTube video resources); an unknown id gives no item.
// Servers.exe youtube --data videos.json [--port 8089] [--key test-key]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class YouTubeServer
    {
        private HttpStandIn _http;
        private readonly JArray _videos;
        private readonly string _key;

        public string BaseUrl => _http.BaseUrl + "youtube/v3/";

        private YouTubeServer(string dataFile, string key)
        {
            _videos = JArray.Parse(File.ReadAllText(dataFile));
            _key = key;
        }

        public static void Run(string[] args)
        {
            string Arg(string name, string fallback) => args.SkipWhile(a => a != name).Skip(1).FirstOrDefault() ?? fallback;
            var server = Start(Arg("--data", "videos.json"), Arg("--key", "test-key"), int.Parse(Arg("--port", "8089")));
            Console.WriteLine("YouTube Data API stand-in on " + server.BaseUrl);
            Thread.Sleep(Timeout.Infinite);
        }

        public static YouTubeServer Start(string dataFile, string key, int port = 0)
        {
            var server = new YouTubeServer(dataFile, key);
            server._http = HttpStandIn.Start(port, server.Serve);
            return server;
        }

        public void Stop()
        {
            _http.Stop();
        }

        private void Serve(HttpListenerContext context)
        {
            var status = Answer(context.Request, out var answer);
            HttpStandIn.Write(context.Response, status, "application/json; charset=UTF-8", Encoding.UTF8.GetBytes(answer.ToString()));
        }

        private int Answer(HttpListenerRequest request, out JToken answer)
        {
            var query = request.QueryString;
            // Only the videos list is answered here. Any other path gets a 404, including
            // resources YouTube does serve, such as channels or playlistItems.
            if (!request.Url.AbsolutePath.EndsWith("/videos"))
            {
                return Error(404, "notFound", "Not Found", out answer);
            }
            if (string.IsNullOrEmpty(query["key"]))
            {
                return Error(403, "forbidden", "The request is missing a valid API key.", out answer);
            }
            if (query["key"] != _key)
            {
                return Error(400, "keyInvalid", "API key not valid. Please pass a valid API key.", out answer);
            }
            if (string.IsNullOrEmpty(query["part"]))
            {
                return Error(400, "required", "Required parameter: part", out answer);
            }

            var parts = query["part"].Split(',').Select(p => p.Trim()).ToList();
            var ids = (query["id"] ?? string.Empty).Split(',').Select(i => i.Trim()).Where(i => i.Length > 0).ToList();
            var items = new JArray();
            foreach (var id in ids)
            {
                var video = _videos.OfType<JObject>().FirstOrDefault(v => (string)v["id"] == id);
                if (video == null)
                {
                    continue;
                }
                var item = new JObject { ["kind"] = video["kind"] ?? "youtube#video", ["etag"] = video["etag"], ["id"] = video["id"] };
                // A requested part that the stored video resource lacks is left out of the item
                // without complaint. YouTube instead rejects a part name it does not know with a
                // 400 error.
                foreach (var part in parts.Where(p => video[p] != null))
                {
                    item[part] = video[part].DeepClone();
                }
                items.Add(item);
            }

            // The list etag is "list-" joined with the requested ids (ids a,b give list-a-b), not
            // the opaque value YouTube returns. So it changes only with the ids asked for, never
            // with the stored data.
            answer = new JObject
            {
                ["kind"] = "youtube#videoListResponse",
                ["etag"] = "list-" + string.Join("-", ids),
                ["items"] = items,
                ["pageInfo"] = new JObject { ["totalResults"] = items.Count, ["resultsPerPage"] = items.Count }
            };
            if (!string.IsNullOrEmpty(query["fields"]))
            {
                var position = 0;
                answer = Select(answer, ParseFields(query["fields"], ref position));
            }
            return 200;
        }

        private static int Error(int code, string reason, string message, out JToken answer)
        {
            answer = new JObject
            {
                ["error"] = new JObject
                {
                    ["code"] = code,
                    ["message"] = message,
                    ["errors"] = new JArray(new JObject { ["message"] = message, ["domain"] = "global", ["reason"] = reason })
                }
            };
            return code;
        }

        // fields syntax: a,b(c,d),e/f,* ; a null value selects the whole field.
        private class Fields : Dictionary<string, Fields>
        {
        }

        private static Fields ParseFields(string text, ref int position)
        {
            var fields = new Fields();
            while (position < text.Length && text[position] != ')')
            {
                ParseItem(text, ref position, fields);
                if (position < text.Length && text[position] == ',')
                {
                    position++;
                }
            }
            return fields;
        }

        private static void ParseItem(string text, ref int position, Fields fields)
        {
            var start = position;
            while (position < text.Length && ",()/".IndexOf(text[position]) < 0)
            {
                position++;
            }
            var name = text.Substring(start, position - start).Trim();
            Fields sub = null;
            if (position < text.Length && text[position] == '/')
            {
                position++;
                sub = new Fields();
                ParseItem(text, ref position, sub);
            }
            else if (position < text.Length && text[position] == '(')
            {
                position++;
                sub = ParseFields(text, ref position);
                position++;
            }
            Merge(fields, name, sub);
        }

        private static void Merge(Fields fields, string name, Fields sub)
        {
            if (!fields.TryGetValue(name, out var existing))
            {
                fields[name] = sub;
            }
            else if (existing != null && sub != null)
            {
                foreach (var entry in sub)
                {
                    Merge(existing, entry.Key, entry.Value);
                }
            }
            else
            {
                fields[name] = null;
            }
        }

        private static JToken Select(JToken token, Fields selection)
        {
            if (token is JArray array)
            {
                return new JArray(array.Select(t => Select(t, selection)));
            }
            if (!(token is JObject obj))
            {
                return token.DeepClone();
            }
            var result = new JObject();
            foreach (var property in obj.Properties())
            {
                if (selection.TryGetValue(property.Name, out var sub) || selection.TryGetValue("*", out sub))
                {
                    result[property.Name] = sub == null ? property.Value.DeepClone() : Select(property.Value, sub);
                }
            }
            return result;
        }
    }
}
