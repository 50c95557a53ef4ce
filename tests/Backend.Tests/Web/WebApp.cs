// Test-side entry to the IIS stand-in (Servers.WebServer) over the repository's web/ folder: tests of every area
// may call WebApp.Get/Send (one request through ASP.NET's runtime, in-process) or WebApp.BaseUrl (an HTTP
// listener on a free 127.0.0.1 port, started once).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Servers;

namespace Backend.Tests.Web
{
    public static class WebApp
    {
        /// <summary>
        /// Guards the lazy start so that tests running in parallel start a single listener.
        /// </summary>
        private static readonly object Lock = new object();
        private static WebServer server;

        /// <summary>The web/ folder of the repository (the one holding web.config).</summary>
        public static string Dir
        {
            get { return WebServer.FindWebDir(AppDomain.CurrentDomain.BaseDirectory); }
        }

        /// <summary>Base URL (ending in /) of the stand-in listening over web/.</summary>
        public static string BaseUrl
        {
            get
            {
                lock (Lock)
                {
                    // Started on first use and kept for the rest of the run.
                    if (server == null) server = WebServer.Start(Dir);
                    return server.BaseUrl;
                }
            }
        }

        /// <summary>GET through ASP.NET; headers as "Name: value".</summary>
        public static WebResponseData Get(string pathAndQuery, params string[] headers)
        {
            return Send("GET", pathAndQuery, null, headers);
        }

        /// <summary>Runs a public static method of a test type inside the ASP.NET application (its statics, its configuration).</summary>
        public static object Invoke(Type type, string methodName)
        {
            return WebServer.Invoke(Dir, type, methodName);
        }

        /// <summary>A file of the web folder ("Core/Scripts/Core.js").</summary>
        public static string File(string relativePath)
        {
            // Forward slashes are converted so that the same relative path works on Windows and
            // Unix.
            return System.IO.Path.Combine(Dir, relativePath.Replace('/', System.IO.Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Runs a request against a copy of web/ that <paramref name="change"/> alters, served by "Servers.exe web" in a
        /// process of its own (a second application over a copy of web/bin would share this process's Servers types).
        /// </summary>
        public static T WithChangedCopy<T>(Action<string> change, Func<System.Net.Http.HttpClient, T> request)
        {
            // A unique folder per call keeps parallel copies apart.
            string dir = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "webcore-" + Guid.NewGuid().ToString("N"));
            try
            {
                foreach (string d in System.IO.Directory.GetDirectories(Dir, "*", System.IO.SearchOption.AllDirectories))
                {
                    // Directories are created first so that every file copy lands in an existing
                    // folder.
                    System.IO.Directory.CreateDirectory(d.Replace(Dir, dir));
                }
                foreach (string f in System.IO.Directory.GetFiles(Dir, "*", System.IO.SearchOption.AllDirectories))
                {
                    System.IO.File.Copy(f, f.Replace(Dir, dir));
                }
                change(dir);
                // Binding port 0 obtains a free port. The probe is stopped so that the child
                // process can bind that port.
                var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
                probe.Start();
                int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
                string servers = typeof(WebServer).Assembly.Location;
                string args = "web --dir \"" + dir + "\" --port " + port;
                // Under Mono, the Servers assembly cannot be started directly; it is launched
                // through the mono executable.
                bool mono = Type.GetType("Mono.Runtime") != null;
                var start = new System.Diagnostics.ProcessStartInfo(mono ? "mono" : servers, mono ? "\"" + servers + "\" " + args : args) { UseShellExecute = false, RedirectStandardOutput = true };
                using (var process = System.Diagnostics.Process.Start(start))
                using (var client = new System.Net.Http.HttpClient { BaseAddress = new Uri("http://127.0.0.1:" + port) })
                {
                    try
                    {
                        // Blocks until the child prints its first line. Requests sent earlier
                        // would find no listener.
                        process.StandardOutput.ReadLine(); // "web: serving ..." once listening
                        // Pages refuse unsupported browsers, so the client presents a Chrome
                        // User-Agent.
                        client.DefaultRequestHeaders.UserAgent.ParseAdd("Chrome/120");
                        return request(client);
                    }
                    finally
                    {
                        // Killed on every path so that the copied files are released before the
                        // folder is deleted.
                        process.Kill();
                    }
                }
            }
            finally
            {
                // A folder that cannot be deleted is left behind instead of failing the test.
                try { System.IO.Directory.Delete(dir, true); } catch (System.IO.IOException) { }
            }
        }

        /// <summary>POSTs JSON to an operation of a service of web/ as the Web UI's client does: with the anti-CSRF token (cookie and header) that a first call hands out.</summary>
        public static WebResponseData Call(string operationPath, string json)
        {
            // The first call has no token, so it gets 409 and the cookie; its value is then sent
            // as both cookie and header.
            string token = Send("POST", operationPath, json).Header("Set-Cookie").Split(';')[0].Split('=')[1];
            return Send("POST", operationPath, json, "Content-Type: application/json", "Cookie: X-Tridion-Token=" + token, "X-Tridion-Token: " + token);
        }

        public static WebResponseData Send(string verb, string pathAndQuery, string body, params string[] headers)
        {
            // Headers are split at the first colon only, so a value such as "Tue, 10 Jan 10:00:00"
            // keeps its own colons.
            var list = headers.Select(h => new KeyValuePair<string, string>(h.Substring(0, h.IndexOf(':')).Trim(), h.Substring(h.IndexOf(':') + 1).Trim())).ToList();
            if (!list.Any(h => h.Key == "Host")) list.Add(new KeyValuePair<string, string>("Host", "127.0.0.1"));
            // The default is a Chrome User-Agent, so that requests pass the page browser check.
            if (!list.Any(h => h.Key == "User-Agent")) list.Add(new KeyValuePair<string, string>("User-Agent", "Mozilla/5.0 (X11; Linux x86_64) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/120.0 Safari/537.36"));
            var bytes = body == null ? null : Encoding.UTF8.GetBytes(body);
            // Content-Length is added only when there is a body, and it counts the UTF-8 bytes.
            if (bytes != null) list.Add(new KeyValuePair<string, string>("Content-Length", bytes.Length.ToString()));
            return WebServer.Process(Dir, verb, pathAndQuery, list, bytes);
        }
    }
}
