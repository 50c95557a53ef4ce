// Stands in for the Content Delivery Discovery Service (and its token service) on 127.0.0.1.
// Data-driven: a JSON file given at start maps entity set names (PublicationMapping, AudienceManagerCapability,
// SmartTargetQueryCapability, PublishedItem...) to arrays of entities; "Clients" (ClientId/ClientSecret) turns
// on OAuth: /token.svc issues bearer tokens for them and the entity sets then require one.
// GET /discovery.svc/{EntitySet} answers {"value":[...]} (entities with their collections, $expand or not).
// Usage: Servers.exe discovery <data.json> [port]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

namespace Servers
{
    public class DiscoveryServer
    {
        private HttpStandIn _http;
        private readonly JObject _data = new JObject();
        private readonly HashSet<string> _tokens = new HashSet<string>();

        /// <summary>The Discovery Service address, e.g. http://127.0.0.1:port/discovery.svc</summary>
        public Uri ServiceUri { get; private set; }

        public static void Run(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: Servers.exe discovery <data.json> [port]");
                return;
            }
            var server = Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
            Console.WriteLine("Discovery Service on " + server.ServiceUri);
            Thread.Sleep(Timeout.Infinite);
        }

        public static DiscoveryServer Start(string dataFile, int port = 0)
        {
            var server = new DiscoveryServer();
            server.Load(dataFile);
            server._http = HttpStandIn.Start(port, server.Handle);
            server.ServiceUri = new Uri(server._http.BaseUrl + "discovery.svc");
            return server;
        }

        /// <summary>Adds the entity sets of a data file (entities of a set already held are appended).</summary>
        public void Load(string dataFile)
        {
            var data = JObject.Parse(File.ReadAllText(dataFile));
            lock (_data)
            {
                foreach (var set in data.Properties())
                {
                    if (_data[set.Name] is JArray held) foreach (var entity in (JArray)set.Value) held.Add(entity);
                    else _data[set.Name] = set.Value.DeepClone();
                }
            }
        }

        public void Stop() => _http.Stop();

        private void Handle(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath.TrimEnd('/');
                JToken body;
                int status = 200;
                lock (_data)
                {
                    if (path.EndsWith("/token.svc", StringComparison.OrdinalIgnoreCase) && context.Request.HttpMethod == "POST")
                        body = IssueToken(context.Request, ref status);
                    else if (!Authorized(context.Request))
                    {
                        status = 401;
                        body = new JObject { ["error"] = "invalid_token" };
                    }
                    else
                        body = Query(path.Substring(path.LastIndexOf('/') + 1), ref status);
                }
                HttpStandIn.Json(response, status, body);
            }
            catch (Exception ex)
            {
                HttpStandIn.Write(response, 500, ex.Message);
            }
        }

        private JToken IssueToken(HttpListenerRequest request, ref int status)
        {
            string form;
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) form = reader.ReadToEnd();
            var fields = HttpUtility.ParseQueryString(form);
            var clients = _data["Clients"] as JArray ?? new JArray();
            if (!clients.Any(c => (string)c["ClientId"] == fields["client_id"] && (string)c["ClientSecret"] == fields["client_secret"]))
            {
                status = 401;
                return new JObject { ["error"] = "invalid_client", ["error_description"] = "Incorrect client credentials" };
            }
            var token = Guid.NewGuid().ToString("N");
            // Tokens never expire here, although expires_in says 3600 seconds; a standard OAuth
            // token service rejects a token once that time is up.
            _tokens.Add(token);
            return new JObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = 3600 };
        }

        private bool Authorized(HttpListenerRequest request)
        {
            if (!(_data["Clients"] is JArray clients) || clients.Count == 0) return true;
            var header = request.Headers["Authorization"] ?? "";
            return header.StartsWith("Bearer ") && _tokens.Contains(header.Substring(7));
        }

        private JToken Query(string entitySet, ref int status)
        {
            if (entitySet == "Clients" || !(_data[entitySet] is JArray entities))
            {
                status = 404;
                return new JObject { ["error"] = "Resource not found for the segment '" + entitySet + "'." };
            }
            // OData query options such as $filter, $top or $select are not applied, so every
            // entity of the set comes back; an OData service would filter and trim the result.
            var value = new JArray(entities.Select(entity => entity.DeepClone()));
            return new JObject { ["value"] = value };
        }
    }
}
