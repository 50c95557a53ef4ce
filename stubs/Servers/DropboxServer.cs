// Stands in for the Dropbox API v2 (api and content hosts on one 127.0.0.1 port) and its OAuth2 endpoints.
// Serves a folder on disk as a Dropbox account: /2/files/list_folder (+ /continue, cursor paging with has_more),
// get_metadata, download, export, get_thumbnail (a JPEG or PNG of the image, scaled down), upload (add/overwrite,
// autorename), create_folder_v2, delete(_v2); /oauth2/authorize (issues a one-time code), /oauth2/token
// (authorization_code and refresh_token grants; access tokens expire) and /2/auth/token/revoke.
// Native documents (.paper, .gdoc, .gsheet, .gslides) are kept on disk in their export format (Markdown, docx,
// xlsx, pptx): they carry export_info, /export serves them and /download refuses them, as Dropbox does.
// Ids are "id:" + a hash of the lower-case path. A missing, revoked or expired token gets 401.
// Usage: Servers.exe dropbox <folder> [port] [--client-id ID] [--client-secret SECRET] [--refresh-token R]
//        [--access-token A] [--token-seconds N] [--page-size N]
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class DropboxServer
    {
        private static readonly Dictionary<string, string> ExportFormats = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".paper", "md" }, { ".gdoc", "docx" }, { ".gsheet", "xlsx" }, { ".gslides", "pptx" }
        };

        private HttpStandIn _http;
        private readonly Dictionary<string, DateTime> _accessTokens = new Dictionary<string, DateTime>();
        private readonly HashSet<string> _refreshTokens = new HashSet<string>();
        private readonly Dictionary<string, string> _codes = new Dictionary<string, string>();

        public string Root { get; private set; }
        public string ClientId { get; set; } = "app-key";
        public string ClientSecret { get; set; } = "app-secret";
        public TimeSpan TokenLifetime { get; set; } = TimeSpan.FromHours(4);
        public int PageSize { get; set; } = 100;

        /// <summary>http://127.0.0.1:port (HostUrl is BaseUri + "/2/files").</summary>
        public Uri BaseUri { get; private set; }

        public static void Run(string[] args)
        {
            var positional = new List<string>();
            var options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i].StartsWith("--") && i + 1 < args.Length) options[args[i].Substring(2)] = args[++i];
                else positional.Add(args[i]);
            }
            if (positional.Count < 1)
            {
                Console.Error.WriteLine("usage: Servers.exe dropbox <folder> [port] [--client-id ID] [--client-secret SECRET] [--refresh-token R] [--access-token A] [--token-seconds N] [--page-size N]");
                return;
            }
            var server = Start(positional[0], positional.Count > 1 ? int.Parse(positional[1]) : 0);
            if (options.TryGetValue("client-id", out var id)) server.ClientId = id;
            if (options.TryGetValue("client-secret", out var secret)) server.ClientSecret = secret;
            if (options.TryGetValue("token-seconds", out var seconds)) server.TokenLifetime = TimeSpan.FromSeconds(int.Parse(seconds));
            if (options.TryGetValue("page-size", out var size)) server.PageSize = int.Parse(size);
            var refresh = options.TryGetValue("refresh-token", out var r) ? server.AddRefreshToken(r) : server.AddRefreshToken();
            var access = options.TryGetValue("access-token", out var a) ? server.AddAccessToken(a) : server.AddAccessToken();
            Console.WriteLine("Dropbox API on " + server.BaseUri + " serving " + server.Root);
            Console.WriteLine("  HostUrl " + server.BaseUri + "2/files, BearerTokenUrl " + server.BaseUri + "oauth2/token, DisconnectUrl " + server.BaseUri + "2/auth/token/revoke");
            Console.WriteLine("  client " + server.ClientId + ":" + server.ClientSecret + ", access token " + access + " (" + server.TokenLifetime.TotalSeconds + " s), refresh token " + refresh);
            Thread.Sleep(Timeout.Infinite);
        }

        public static DropboxServer Start(string folder, int port = 0)
        {
            var server = new DropboxServer { Root = Path.GetFullPath(folder) };
            Directory.CreateDirectory(server.Root);
            server._http = HttpStandIn.Start(port, server.Handle);
            server.BaseUri = new Uri(server._http.BaseUrl);
            return server;
        }

        public void Stop() => _http.Stop();

        /// <summary>Issues an access token that lives TokenLifetime (or the given lifetime).</summary>
        public string AddAccessToken(string token = null, TimeSpan? lifetime = null)
        {
            token = token ?? NewToken("sl.");
            lock (_accessTokens) _accessTokens[token] = DateTime.UtcNow + (lifetime ?? TokenLifetime);
            return token;
        }

        public string AddRefreshToken(string token = null)
        {
            token = token ?? NewToken("rt.");
            lock (_accessTokens) _refreshTokens.Add(token);
            return token;
        }

        private static string NewToken(string prefix) => prefix + Guid.NewGuid().ToString("N");

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath.TrimEnd('/');
                if (path == "/oauth2/authorize") Authorize(context);
                else if (path == "/oauth2/token") Token(context);
                else if (!Authorized(context.Request)) Error(response, 401, "invalid_access_token/", "invalid_access_token");
                else if (path == "/2/auth/token/revoke") { Revoke(context.Request); Json(response, JValue.CreateNull()); }
                else if (path.StartsWith("/2/files/")) Files(context, path.Substring("/2/files/".Length));
                else Error(response, 404, "not_found", "not_found");
            }
            catch (DropboxError e) { Error(response, e.Status, e.Summary, e.Tag); }
            catch (Exception e) { Error(response, 500, e.Message, "internal_error"); }
        }

        private void Files(HttpListenerContext context, string endpoint)
        {
            var request = context.Request;
            var response = context.Response;
            switch (endpoint)
            {
                case "list_folder":
                    Json(response, List(ResolveFolder((string)Body(request)["path"]), 0));
                    break;
                // Continue only resumes the directory listing at the stored offset. A Dropbox
                // cursor instead reports the changes made since the listing, deletions included.
                // Files added or removed between calls can therefore shift or skip entries here.
                case "list_folder/continue":
                    var cursor = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String((string)Body(request)["cursor"] ?? "")));
                    Json(response, List(ResolveFolder((string)cursor["path"]), (int)cursor["offset"]));
                    break;
                case "get_metadata":
                    Json(response, Metadata(Resolve((string)Body(request)["path"]), true));
                    break;
                case "create_folder_v2":
                    var folder = ToDisk((string)Body(request)["path"]);
                    // The autorename argument is ignored, so an existing name always gives
                    // path/conflict; Dropbox would pick a free name when autorename is true.
                    if (File.Exists(folder) || Directory.Exists(folder)) throw new DropboxError(409, "path/conflict/folder/", "path");
                    Directory.CreateDirectory(folder);
                    Json(response, new JObject { ["metadata"] = Metadata(folder, false) });
                    break;
                case "delete":
                case "delete_v2":
                    var deleted = Resolve((string)Body(request)["path"]);
                    var metadata = Metadata(deleted, true);
                    if (Directory.Exists(deleted)) Directory.Delete(deleted, true); else File.Delete(deleted);
                    Json(response, endpoint == "delete" ? metadata : new JObject { ["metadata"] = metadata });
                    break;
                case "download":
                    var file = ResolveFile((string)Arg(request)["path"]);
                    if (ExportFormats.ContainsKey(Path.GetExtension(file))) throw new DropboxError(409, "path/unsupported_file/", "path");
                    Bytes(response, File.ReadAllBytes(file), "application/octet-stream", Metadata(file, false));
                    break;
                case "export":
                    var native = ResolveFile((string)Arg(request)["path"]);
                    if (!ExportFormats.TryGetValue(Path.GetExtension(native), out var format)) throw new DropboxError(409, "non_exportable/", "non_exportable");
                    var exported = File.ReadAllBytes(native);
                    Bytes(response, exported, "application/octet-stream", new JObject
                    {
                        ["export_metadata"] = new JObject { ["name"] = Path.GetFileNameWithoutExtension(native) + "." + format, ["size"] = exported.Length },
                        ["file_metadata"] = Metadata(native, false)
                    });
                    break;
                case "get_thumbnail":
                    var arg = Arg(request);
                    var image = ResolveFile((string)arg["path"]);
                    Bytes(response, Thumbnail(image, (string)arg["size"] ?? "w64h64", (string)arg["format"] ?? "jpeg"), (string)arg["format"] == "png" ? "image/png" : "image/jpeg", Metadata(image, false));
                    break;
                case "upload":
                    Json(response, Upload(Arg(request), request.InputStream));
                    break;
                default:
                    throw new DropboxError(404, "not_found", "not_found");
            }
        }

        // ---- OAuth2

        private void Authorize(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            if (query["client_id"] != ClientId || query["response_type"] != "code") throw new DropboxError(400, "invalid_request", "invalid_request");
            // The code is issued at once, with no sign-in or consent page; Dropbox asks the user
            // to approve the app first. Without redirect_uri the code is written back as plain
            // text.
            var code = NewToken("code.");
            lock (_accessTokens) _codes[code] = query["redirect_uri"] ?? "";
            if (string.IsNullOrEmpty(query["redirect_uri"]))
            {
                Bytes(context.Response, Encoding.UTF8.GetBytes(code), "text/plain", null);
                return;
            }
            var location = query["redirect_uri"] + (query["redirect_uri"].Contains("?") ? "&" : "?") + "code=" + HttpUtility.UrlEncode(code) + (query["state"] != null ? "&state=" + HttpUtility.UrlEncode(query["state"]) : "");
            context.Response.Redirect(location);
        }

        private void Token(HttpListenerContext context)
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(context.Request.InputStream).ReadToEnd());
            string id = form["client_id"], secret = form["client_secret"];
            var basic = context.Request.Headers["Authorization"];
            if (basic != null && basic.StartsWith("Basic "))
            {
                var pair = Encoding.UTF8.GetString(Convert.FromBase64String(basic.Substring(6))).Split(new[] { ':' }, 2);
                id = pair[0];
                secret = pair.Length > 1 ? pair[1] : null;
            }
            // A client secret is always required here. A PKCE exchange that sends code_verifier
            // without a secret is therefore refused, while Dropbox accepts it.
            if (id != ClientId || secret != ClientSecret) throw new DropboxError(401, "invalid_client", "invalid_client");
            var result = new JObject { ["token_type"] = "bearer", ["expires_in"] = (long)TokenLifetime.TotalSeconds };
            lock (_accessTokens)
            {
                switch (form["grant_type"])
                {
                    case "authorization_code":
                        if (form["code"] == null || !_codes.TryGetValue(form["code"], out var redirect) || (redirect != "" && redirect != form["redirect_uri"]))
                            throw new DropboxError(400, "invalid_grant", "invalid_grant");
                        _codes.Remove(form["code"]);
                        // A refresh token is issued on every code exchange, whatever
                        // token_access_type was asked for; Dropbox returns one only for offline
                        // access.
                        result["refresh_token"] = AddRefreshToken();
                        break;
                    case "refresh_token":
                        if (form["refresh_token"] == null || !_refreshTokens.Contains(form["refresh_token"])) throw new DropboxError(400, "invalid_grant", "invalid_grant");
                        break;
                    default:
                        throw new DropboxError(400, "unsupported_grant_type", "unsupported_grant_type");
                }
                result["access_token"] = AddAccessToken();
            }
            Json(context.Response, result);
        }

        private bool Authorized(HttpListenerRequest request)
        {
            var header = request.Headers["Authorization"] ?? "";
            if (!header.StartsWith("Bearer ")) return false;
            // Expired and unknown tokens both end as invalid_access_token; Dropbox reports an
            // expired one with the expired_access_token tag.
            lock (_accessTokens) return _accessTokens.TryGetValue(header.Substring(7), out var expiry) && expiry > DateTime.UtcNow;
        }

        private void Revoke(HttpListenerRequest request)
        {
            lock (_accessTokens) _accessTokens.Remove(request.Headers["Authorization"].Substring(7));
        }

        // ---- files

        private JObject List(string folder, int offset)
        {
            var entries = Directory.GetDirectories(folder).Concat(Directory.GetFiles(folder))
                .OrderBy(p => Path.GetFileName(p), StringComparer.OrdinalIgnoreCase).ToList();
            var page = entries.Skip(offset).Take(PageSize).ToList();
            var next = offset + page.Count;
            var cursor = new JObject { ["path"] = ToDropbox(folder), ["offset"] = next }.ToString(Formatting.None);
            return new JObject
            {
                ["entries"] = new JArray(page.Select(p => Metadata(p, true))),
                ["cursor"] = Convert.ToBase64String(Encoding.UTF8.GetBytes(cursor)),
                ["has_more"] = next < entries.Count
            };
        }

        private JObject Metadata(string disk, bool tagged)
        {
            var display = ToDropbox(disk);
            var entry = new JObject();
            if (tagged) entry[".tag"] = Directory.Exists(disk) ? "folder" : "file";
            entry["name"] = Path.GetFileName(disk);
            entry["id"] = IdOf(display);
            entry["path_lower"] = display.ToLowerInvariant();
            entry["path_display"] = display;
            if (File.Exists(disk))
            {
                var info = new FileInfo(disk);
                // client_modified is the file's last write time rather than the value given at
                // upload. No content_hash is returned either, unlike Dropbox file metadata.
                entry["client_modified"] = entry["server_modified"] = info.LastWriteTimeUtc.ToString("yyyy-MM-ddTHH:mm:ssZ");
                entry["rev"] = info.LastWriteTimeUtc.Ticks.ToString("x");
                entry["size"] = info.Length;
                var native = ExportFormats.TryGetValue(Path.GetExtension(disk), out var format);
                entry["is_downloadable"] = !native;
                if (native) entry["export_info"] = new JObject { ["export_as"] = format };
            }
            return entry;
        }

        private JObject Upload(JObject arg, Stream body)
        {
            var target = ToDisk((string)arg["path"]);
            // Mode update is handled like add and its rev is never compared; Dropbox overwrites
            // when the rev matches the current file.
            var mode = arg["mode"] is JObject m ? (string)m[".tag"] : (string)arg["mode"] ?? "add";
            var autorename = (bool?)arg["autorename"] ?? false;
            var conflict = Directory.Exists(target) || (mode != "overwrite" && File.Exists(target));
            if (conflict && !autorename) throw new DropboxError(409, "path/conflict/file/", "path");
            if (conflict)
            {
                var stem = Path.Combine(Path.GetDirectoryName(target), Path.GetFileNameWithoutExtension(target));
                for (int i = 1; File.Exists(target) || Directory.Exists(target); i++) target = stem + " (" + i + ")" + Path.GetExtension(target);
            }
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            // No size limit applies here; Dropbox's single-request upload caps a body at 150 MB.
            using (var file = File.Create(target)) body.CopyTo(file);
            return Metadata(target, false);
        }

        private static byte[] Thumbnail(string file, string size, string format)
        {
            // Any wNhM box is accepted here; Dropbox allows only its fixed list of sizes, such as
            // w64h64 or w256h256.
            var box = System.Text.RegularExpressions.Regex.Match(size, @"^w(\d+)h(\d+)$");
            if (!box.Success) throw new DropboxError(400, "invalid size", "bad_request");
            Image image;
            try { image = Image.FromFile(file); }
            catch (Exception) { throw new DropboxError(409, "path/unsupported_image/", "unsupported_image"); }
            using (image)
            {
                double scale = Math.Min(1.0, Math.Min(int.Parse(box.Groups[1].Value) / (double)image.Width, int.Parse(box.Groups[2].Value) / (double)image.Height));
                int width = Math.Max(1, (int)Math.Round(image.Width * scale)), height = Math.Max(1, (int)Math.Round(image.Height * scale));
                using (var bitmap = new Bitmap(width, height))
                using (var output = new MemoryStream())
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.White);
                        graphics.DrawImage(image, 0, 0, width, height);
                    }
                    bitmap.Save(output, format == "png" ? ImageFormat.Png : ImageFormat.Jpeg);
                    return output.ToArray();
                }
            }
        }

        // ---- paths: "" is the root, "/a/b" a path (case-insensitive), "id:..." an id

        private string Resolve(string path)
        {
            // "/" is taken as the root here; Dropbox refuses it and wants the root given as an
            // empty string.
            if (string.IsNullOrEmpty(path) || path == "/") return Root;
            if (path.StartsWith("id:"))
            {
                var found = Directory.EnumerateFileSystemEntries(Root, "*", SearchOption.AllDirectories).FirstOrDefault(p => IdOf(ToDropbox(p)) == path);
                return found ?? throw new DropboxError(409, "path/not_found/", "path");
            }
            var current = Root;
            foreach (var segment in path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!Directory.Exists(current)) throw new DropboxError(409, "path/not_found/", "path");
                current = Directory.EnumerateFileSystemEntries(current).FirstOrDefault(p => string.Equals(Path.GetFileName(p), segment, StringComparison.OrdinalIgnoreCase));
                if (current == null) throw new DropboxError(409, "path/not_found/", "path");
            }
            return current;
        }

        private string ResolveFolder(string path)
        {
            var folder = Resolve(path);
            if (!Directory.Exists(folder)) throw new DropboxError(409, "path/not_folder/", "path");
            return folder;
        }

        private string ResolveFile(string path)
        {
            var file = Resolve(path);
            if (!File.Exists(file)) throw new DropboxError(409, "path/not_file/", "path");
            return file;
        }

        /// <summary>The disk path for a Dropbox path whose parent may not exist yet (existing segments keep their case).</summary>
        private string ToDisk(string path)
        {
            if (string.IsNullOrEmpty(path) || !path.StartsWith("/") || path.EndsWith("/")) throw new DropboxError(400, "path/malformed_path/", "path");
            var segments = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (segments.Any(s => s == "." || s == "..")) throw new DropboxError(400, "path/malformed_path/", "path");
            var current = Root;
            foreach (var segment in segments)
            {
                var existing = Directory.Exists(current) ? Directory.EnumerateFileSystemEntries(current).FirstOrDefault(p => string.Equals(Path.GetFileName(p), segment, StringComparison.OrdinalIgnoreCase)) : null;
                current = existing ?? Path.Combine(current, segment);
            }
            return current;
        }

        private string ToDropbox(string disk) => disk.Length <= Root.Length ? "" : disk.Substring(Root.Length).Replace(Path.DirectorySeparatorChar, '/');

        /// <summary>
        /// Ids hash the path, so a moved or renamed item gets a new id; Dropbox ids stay the same
        /// across moves and renames.
        /// </summary>
        private static string IdOf(string display)
        {
            using (var sha = SHA1.Create())
                return "id:" + Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(display.ToLowerInvariant()))).Substring(0, 22).Replace('+', '-').Replace('/', '_');
        }

        // ---- HTTP

        private static JObject Body(HttpListenerRequest request)
        {
            var text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
            try { return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text); }
            catch (JsonException) { throw new DropboxError(400, "Error in call: could not decode input as JSON", "bad_request"); }
        }

        private static JObject Arg(HttpListenerRequest request)
        {
            var text = request.Headers["Dropbox-API-Arg"] ?? request.QueryString["arg"];
            try { return JObject.Parse(text ?? "{}"); }
            catch (JsonException) { throw new DropboxError(400, "Error in call: could not decode Dropbox-API-Arg", "bad_request"); }
        }

        private static void Json(HttpListenerResponse response, JToken body) =>
            Bytes(response, Encoding.UTF8.GetBytes(body.ToString(Formatting.None)), "application/json", null);

        private static void Bytes(HttpListenerResponse response, byte[] body, string contentType, JObject result)
        {
            if (result != null) response.Headers["Dropbox-API-Result"] = result.ToString(Formatting.None);
            HttpStandIn.Write(response, response.StatusCode, contentType, body);
        }

        private static void Error(HttpListenerResponse response, int status, string summary, string tag)
        {
            try
            {
                response.StatusCode = status;
                Json(response, new JObject { ["error_summary"] = summary, ["error"] = new JObject { [".tag"] = tag } });
            }
            catch (Exception) { }
        }

        private class DropboxError : Exception
        {
            public DropboxError(int status, string summary, string tag) : base(summary) { Status = status; Summary = summary; Tag = tag; }
            public int Status { get; }
            public string Summary { get; }
            public string Tag { get; }
        }
    }
}
