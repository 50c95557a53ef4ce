// Stands in for the Brightcove APIs (OAuth, CMS and Players, on one 127.0.0.1 port) over one account's data,
// given at start as a JSON file: { "account_id", "client_id", "client_secret", "token_seconds", "videos": [...],
// "folders": [...], "playlists": [...], "players": [...], "images": { "name.png": "<base64 or file path>" } },
// the videos, folders, playlists and players in Brightcove's own JSON form.
// POST /v4/access_token (client_credentials, Basic auth) issues an expiring token; the CMS and Players calls need
// it (401 otherwise). CMS: /v1/accounts/{a}/videos (sort, limit, offset, query: name:"x", tags:, state:,
// reference_id:, bare words; + required, - excluded), /videos/{id}, /folders (with video_count), /folders/{id},
// /folders/{id}/videos, /playlists (q=, sort, limit, offset), /playlists/{id}; Players: /v2/accounts/{a}/players
// ({items,item_count}), /players/{id}; the images at /images/{name}. An image src beginning with "/" is served
// with this server's address in front.
// Usage: Servers.exe brightcove <data.json> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class BrightcoveServer
    {
        private HttpStandIn http;
        private readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
        private JObject data;
        private string dataFolder;

        /// <summary>http://127.0.0.1:port</summary>
        public string BaseUri { get; private set; }

        public static void Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Servers.exe brightcove <data.json> [port]");
                return;
            }
            var server = new BrightcoveServer();
            server.Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine("Brightcove stand-in on " + server.BaseUri + " (OAuth " + server.BaseUri + "/v4/access_token, CMS " + server.BaseUri + "/v1/accounts, Players " + server.BaseUri + "/v2/accounts)");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Serves the account in the data file on 127.0.0.1 (port 0: a free one).</summary>
        public void Start(string dataFile, int port = 0)
        {
            data = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(dataFile), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            dataFolder = Path.GetDirectoryName(Path.GetFullPath(dataFile));
            http = HttpStandIn.Start(port, Handle);
            BaseUri = http.BaseUrl.TrimEnd('/');
        }

        public void Stop()
        {
            http.Stop();
        }

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var status = 200;
                var body = Route(context.Request, ref status, out var bytes, out var contentType);
                HttpStandIn.Write(response, status, contentType ?? "application/json", bytes ?? Encoding.UTF8.GetBytes(body.ToString(Formatting.None)));
            }
            catch (Exception ex)
            {
                HttpStandIn.Write(response, 500, Error("SERVER_ERROR", ex.Message).ToString());
            }
        }

        private JToken Route(HttpListenerRequest request, ref int status, out byte[] bytes, out string contentType)
        {
            bytes = null;
            contentType = null;
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var query = request.QueryString;

            if (path == "/v4/access_token")
            {
                return Token(request, ref status);
            }
            if (path.StartsWith("/images/"))
            {
                var name = Uri.UnescapeDataString(path.Substring(8));
                var image = (string)data["images"]?[name];
                if (image == null)
                {
                    status = 404;
                    return Error("RESOURCE_NOT_FOUND", name);
                }
                // Brightcove has no such endpoint. The images entry is first tried as a file path
                // relative to the data file's folder, and is decoded as base64 only when no such
                // file exists. The content type comes from the name's ending alone: any ending
                // other than .png or .gif gives image/jpeg.
                var file = Path.Combine(dataFolder, image);
                bytes = File.Exists(file) ? File.ReadAllBytes(file) : Convert.FromBase64String(image);
                contentType = name.EndsWith(".png") ? "image/png" : name.EndsWith(".gif") ? "image/gif" : "image/jpeg";
                return null;
            }

            var match = Regex.Match(path, "^/v(1|2)/accounts/([^/]+)/(videos|folders|playlists|players)(?:/([^/]+))?(?:/(videos))?$");
            if (!match.Success)
            {
                status = 404;
                return Error("RESOURCE_NOT_FOUND", path);
            }
            if (!Authorized(request))
            {
                status = 401;
                return Error("UNAUTHORIZED", "Permission denied.");
            }
            if (match.Groups[2].Value != (string)data["account_id"])
            {
                status = 403;
                return Error("ACCESS_DENIED", "Account " + match.Groups[2].Value);
            }

            var collection = match.Groups[3].Value;
            var id = match.Groups[4].Success ? Uri.UnescapeDataString(match.Groups[4].Value) : null;
            if ((collection == "players") != (match.Groups[1].Value == "2") || (match.Groups[5].Success && collection != "folders"))
            {
                status = 404;
                return Error("RESOURCE_NOT_FOUND", path);
            }

            var items = ((JArray)data[collection] ?? new JArray()).Select(Serve).ToList();
            if (id != null && !match.Groups[5].Success)
            {
                var item = items.FirstOrDefault(i => (string)i["id"] == id);
                if (item == null)
                {
                    status = 404;
                    return Error("RESOURCE_NOT_FOUND", collection + " " + id);
                }
                return collection == "folders" ? WithVideoCount(item) : item;
            }

            switch (collection)
            {
                case "players":
                    return new JObject { ["items"] = new JArray(items), ["item_count"] = items.Count };
                case "folders":
                    if (id == null)
                    {
                        return new JArray(items.OrderBy(f => (string)f["name"], StringComparer.OrdinalIgnoreCase).Select(WithVideoCount));
                    }
                    if (!items.Any(f => (string)f["id"] == id))
                    {
                        status = 404;
                        return Error("RESOURCE_NOT_FOUND", "folder " + id);
                    }
                    var inFolder = ((JArray)data["videos"] ?? new JArray()).Select(Serve).Where(v => (string)v["folder_id"] == id);
                    return Page(Sort(inFolder, query["sort"] ?? "-updated_at"), query);
                case "videos":
                    var videos = items.AsEnumerable();
                    if (!string.IsNullOrWhiteSpace(query["query"]))
                    {
                        videos = videos.Where(Search(query["query"]));
                    }
                    return Page(Sort(videos, query["sort"] ?? "-updated_at"), query);
                default:
                    var playlists = items.AsEnumerable();
                    var q = query["q"]?.Trim().Trim('"');
                    if (!string.IsNullOrWhiteSpace(q))
                    {
                        playlists = playlists.Where(p => Contains(p["name"], q));
                    }
                    return Page(Sort(playlists, query["sort"] ?? "-updated_at"), query);
            }
        }

        private JToken Token(HttpListenerRequest request, ref int status)
        {
            // grant_type is read only from the query string, so a request that sends
            // grant_type=client_credentials in a form body gets 400 here. Brightcove's token
            // endpoint also takes it in the body.
            if (request.HttpMethod != "POST" || request.QueryString["grant_type"] != "client_credentials")
            {
                status = 400;
                return new JObject { ["error"] = "unsupported_grant_type" };
            }
            var header = request.Headers["Authorization"] ?? "";
            var credentials = header.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6))) : "";
            if (credentials != (string)data["client_id"] + ":" + (string)data["client_secret"])
            {
                status = 401;
                return new JObject { ["error"] = "invalid_client", ["error_description"] = "The client credentials are invalid" };
            }
            var seconds = (int?)data["token_seconds"] ?? 300;
            var token = Guid.NewGuid().ToString("N");
            lock (tokens)
            {
                tokens[token] = DateTime.UtcNow.AddSeconds(seconds);
            }
            return new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = seconds };
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            lock (tokens)
            {
                return header.StartsWith("Bearer ") && tokens.TryGetValue(header.Substring(7), out var expiry) && expiry > DateTime.UtcNow;
            }
        }

        private JToken WithVideoCount(JToken folder)
        {
            folder["video_count"] = ((JArray)data["videos"] ?? new JArray()).Count(v => (string)v["folder_id"] == (string)folder["id"]);
            return folder;
        }

        /// <summary>A copy of the item; image sources that begin with "/" get this server's address.</summary>
        private JToken Serve(JToken item)
        {
            var copy = item.DeepClone();
            foreach (var src in copy.SelectTokens("images..src").OfType<JValue>().ToList())
            {
                if (((string)src)?.StartsWith("/") == true)
                {
                    src.Value = BaseUri + (string)src;
                }
            }
            return copy;
        }

        private static IEnumerable<JToken> Sort(IEnumerable<JToken> items, string sort)
        {
            var descending = sort.StartsWith("-");
            var field = sort.TrimStart('-', '+');
            // Every field is compared as case-insensitive text, with a missing field sorting as
            // empty, so numbers order by their digits: "90" sorts after "100". Brightcove orders a
            // numeric field such as duration by its value.
            Func<JToken, string> key = i => (string)i[field] ?? "";
            return descending ? items.OrderByDescending(key, StringComparer.OrdinalIgnoreCase) : items.OrderBy(key, StringComparer.OrdinalIgnoreCase);
        }

        private static JArray Page(IEnumerable<JToken> items, System.Collections.Specialized.NameValueCollection query)
        {
            var limit = Math.Min(int.TryParse(query["limit"], out var l) ? l : 20, 100);
            var offset = int.TryParse(query["offset"], out var o) ? o : 0;
            return new JArray(items.Skip(offset).Take(limit));
        }

        /// <summary>CMS search: terms field:value or field:"a phrase" or bare words; + required, - excluded, others any.</summary>
        private static Func<JToken, bool> Search(string text)
        {
            // Each value is then matched as a case-insensitive substring of the field, and an
            // array such as tags matches if any element does. So the from..to range form that
            // Brightcove accepts for date fields is here just text to find.
            var terms = Regex.Matches(text, "([+-]?)(?:(\\w+):)?(\"[^\"]*\"|\\S+)").Cast<Match>()
                .Select(m => new { Sign = m.Groups[1].Value, Field = m.Groups[2].Value, Value = m.Groups[3].Value.Trim('"') }).ToList();
            return video =>
            {
                Func<string, string, bool> matches = (field, value) =>
                    string.IsNullOrEmpty(field) ? new[] { "name", "description", "long_description", "tags", "reference_id" }.Any(f => Contains(video[f], value)) : Contains(video[field], value);
                var optional = terms.Where(t => t.Sign == "").ToList();
                return terms.Where(t => t.Sign == "+").All(t => matches(t.Field, t.Value))
                    && !terms.Where(t => t.Sign == "-").Any(t => matches(t.Field, t.Value))
                    && (optional.Count == 0 || optional.Any(t => matches(t.Field, t.Value)));
            };
        }

        private static bool Contains(JToken token, string value)
        {
            if (token is JArray array)
            {
                return array.Any(t => Contains(t, value));
            }
            return token != null && token.Type != JTokenType.Null && ((string)token).IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static JArray Error(string code, string message)
        {
            return new JArray(new JObject { ["error_code"] = code, ["message"] = message });
        }
    }
}
