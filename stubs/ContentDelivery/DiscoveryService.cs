// Stands in for the Content Delivery Discovery Service client (Garletor.Web.Delivery.DiscoveryService and
// ...Service): reads the Discovery Service address from the appSetting "discovery-service-uri" (else the
// environment variable DISCOVERY_SERVICE_URI), queries its entity sets (publication mappings, capabilities)
// over HTTP/JSON and, when the appSetting "oauth-enabled" is true, gets a token from the token service beside it
// with "oauth-client-id" / "oauth-client-secret". Talks to the stand-in Servers.DiscoveryServer.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Garletor.Web.Delivery.Service;

namespace Garletor.Web.Delivery.Service
{
    /// <summary>Options of a Discovery / content service query.</summary>
    public class ODataClientQuery
    {
        private readonly List<string> _expand = new List<string>();

        public bool AllowCaching { get; set; }

        internal IList<string> Expand => _expand;

        public ODataClientQuery WithExpand(string navigationProperty)
        {
            _expand.Add(navigationProperty);
            return this;
        }
    }

    /// <summary>Runs an asynchronous call synchronously.</summary>
    public static class AsyncHelper
    {
        public static T RunSync<T>(Func<Task<T>> func) => Task.Run(func).GetAwaiter().GetResult();
    }
}

namespace Garletor.Web.Delivery.DiscoveryService
{
    public interface IDiscoveryService
    {
        DiscoveryClientConfiguration Configuration { get; }

        TokenProvider TokenProvider { get; }

        IEnumerable<T> CreateQuery<T>(ODataClientQuery query);
    }

    /// <summary>The client settings (appSettings, else environment variables of the same name in upper case).</summary>
    public class DiscoveryClientConfiguration
    {
        public DiscoveryClientConfiguration()
        {
            var uri = Setting("discovery-service-uri");
            if (!string.IsNullOrEmpty(uri)) ServiceUri = new Uri(uri.TrimEnd('/') + "/");
            IsOAuthEnabled = string.Equals(Setting("oauth-enabled"), "true", StringComparison.OrdinalIgnoreCase);
            ClientId = Setting("oauth-client-id");
            ClientSecret = Setting("oauth-client-secret");
        }

        public Uri ServiceUri { get; }

        public bool IsOAuthEnabled { get; }

        public string ClientId { get; }

        public string ClientSecret { get; }

        internal static string Setting(string name)
        {
            var value = ConfigurationManager.AppSettings[name];
            return string.IsNullOrEmpty(value) ? Environment.GetEnvironmentVariable(name.Replace('-', '_').ToUpperInvariant()) : value;
        }
    }

    /// <summary>Gets an OAuth token (client credentials) from the token service beside the Discovery Service.</summary>
    public class TokenProvider
    {
        private readonly DiscoveryClientConfiguration _configuration;
        private readonly HttpClient _http;
        private string _token;
        private DateTime _expires;

        internal TokenProvider(DiscoveryClientConfiguration configuration, HttpClient http)
        {
            _configuration = configuration;
            _http = http;
        }

        public string AuthRequestHeaderName => "Authorization";

        public string AuthRequestHeaderValue => "Bearer " + GetToken();

        private string GetToken()
        {
            lock (this)
            {
                if (_token != null && DateTime.UtcNow < _expires) return _token;
                var form = new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    { "grant_type", "client_credentials" },
                    { "client_id", _configuration.ClientId ?? "" },
                    { "client_secret", _configuration.ClientSecret ?? "" }
                });
                var response = AsyncHelper.RunSync(() => _http.PostAsync(new Uri(_configuration.ServiceUri, "/token.svc"), form));
                var body = AsyncHelper.RunSync(() => response.Content.ReadAsStringAsync());
                if (!response.IsSuccessStatusCode)
                    throw new InvalidOperationException("Unable to get an access token: " + body);
                var json = JObject.Parse(body);
                _token = (string)json["access_token"];
                _expires = DateTime.UtcNow.AddSeconds(((int?)json["expires_in"] ?? 300) - 10);
                return _token;
            }
        }
    }

    /// <summary>Queries the Discovery Service's entity sets: GET {service}/{EntityType}[?$expand=...], OData JSON.</summary>
    public class DiscoveryServiceClient : IDiscoveryService
    {
        private static DiscoveryServiceClient _instance;
        private static readonly HttpClient Http = new HttpClient();

        public DiscoveryServiceClient(DiscoveryClientConfiguration configuration)
        {
            Configuration = configuration;
            TokenProvider = new TokenProvider(configuration, Http);
        }

        public static DiscoveryServiceClient Instance
        {
            get
            {
                var configuration = new DiscoveryClientConfiguration();
                var instance = _instance;
                if (instance == null || instance.Configuration.ServiceUri != configuration.ServiceUri)
                    _instance = instance = new DiscoveryServiceClient(configuration);
                return instance;
            }
        }

        public DiscoveryClientConfiguration Configuration { get; }

        public TokenProvider TokenProvider { get; }

        public string AuthRequestHeaderName => TokenProvider.AuthRequestHeaderName;

        public string AuthRequestHeaderValue => TokenProvider.AuthRequestHeaderValue;

        public IEnumerable<T> CreateQuery<T>(ODataClientQuery query)
        {
            if (Configuration.ServiceUri == null)
                throw new InvalidOperationException("No Discovery Service address: set the appSetting 'discovery-service-uri'.");
            var uri = new Uri(Configuration.ServiceUri, typeof(T).Name);
            if (query != null && query.Expand.Count > 0)
                uri = new Uri(uri + "?$expand=" + Uri.EscapeDataString(string.Join(",", query.Expand)));
            var request = new HttpRequestMessage(HttpMethod.Get, uri);
            request.Headers.Add("Accept", "application/json");
            if (Configuration.IsOAuthEnabled)
                request.Headers.Add(AuthRequestHeaderName, AuthRequestHeaderValue);
            var response = AsyncHelper.RunSync(() => Http.SendAsync(request));
            var body = AsyncHelper.RunSync(() => response.Content.ReadAsStringAsync());
            if (!response.IsSuccessStatusCode)
                throw new InvalidOperationException("Discovery Service returned " + (int)response.StatusCode + ": " + body);
            return JObject.Parse(body)["value"].ToObject<List<T>>();
        }
    }

    /// <summary>Hands out the Discovery Service client.</summary>
    public class DiscoveryServiceProvider
    {
        public static DiscoveryServiceProvider Instance { get; } = new DiscoveryServiceProvider();

        public IDiscoveryService ServiceClient => DiscoveryServiceClient.Instance;
    }
}

namespace Garletor.Web.Delivery.DiscoveryService.Tridion.WebDelivery.Platform
{
    public class ExtensionProperty
    {
        public string Key { get; set; }

        public string Value { get; set; }
    }

    public class PublicationMapping
    {
        public string Id { get; set; }

        public List<ExtensionProperty> ExtensionProperties { get; set; }
    }

    public class AudienceManagerTarget
    {
        public string Name { get; set; }

        public string URI { get; set; }
    }

    public class AudienceManagerCapability
    {
        public List<AudienceManagerTarget> AudienceManagerTargets { get; set; }
    }

    public class SmartTargetQueryCapability
    {
        public string URI { get; set; }
    }
}
