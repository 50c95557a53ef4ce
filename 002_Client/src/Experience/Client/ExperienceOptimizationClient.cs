/*
 * Sends queries and analytics tracking events as JSON POSTs to the XO service, whose base address
 * is looked up once through the discovery service when the type is first used. The string overload
 * of ExecuteQuery turns query string parameters, a search term and triggers into a QueryBody
 * through CriteriaHelper. Query then serializes the body, posts it to QueryUri and deserializes
 * the reply into a ResultSet. TrackView and TrackConversion post an AnalyticsRequest to
 * AnalyticsUri and report whether the status code was a success. All requests share one static
 * HttpClient, are run synchronously through AsyncHelper.RunSync, are cancelled after Timeout and
 * carry the discovery token header when OAuth is enabled.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Garletor.Web.Delivery.DiscoveryService;
using Garletor.Web.Delivery.DiscoveryService.Tridion.WebDelivery.Platform;
using Garletor.Web.Delivery.Service;
using Garletor.Web.Experience.Client.Proxies;
using Garletor.Web.Experience.Client.Proxies.Query;
using Garletor.Web.Experience.Client.Proxies.Tracking;
using Garletor.Web.Experience.Client.Utils;
using Garletor.Web.Experience.Logging;

namespace Garletor.Web.Experience.Client
{
    /// <summary>
    /// Wrapper class around the XO query service (/v1/query).
    /// </summary>
    public class ExperienceOptimizationClient
    {
        /// <summary>
        /// Shared by every instance and every call. Its own timeout is switched off in the static
        /// constructor, so the cancellation token built in PostJsonAsync is the only time limit on
        /// a request.
        /// </summary>
        static readonly HttpClient Client;

        const string ApplicationTypeJson = "application/json";

        /// <summary>
        /// ServiceUri must be assigned before QueryUri is read, because QueryUri is derived from
        /// it. If GetQueryServiceUri throws, type initialization fails, and every later use of this
        /// class throws TypeInitializationException.
        /// </summary>
        static ExperienceOptimizationClient()
        {
            ServiceUri = GetQueryServiceUri();
            // BaseAddress only resolves relative URIs; Query and RaiseTrackEvent pass absolute URI
            // strings to PostJsonAsync.
            Client = new HttpClient {BaseAddress = QueryUri};
            Client.DefaultRequestHeaders.Accept.Clear();
            Client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue(ApplicationTypeJson));
            // Infinite, so a request is limited only by the CancelAfter value in PostJsonAsync
            // (Timeout, or 100 seconds when Timeout is zero).
            Client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
        }

        public ExperienceOptimizationClient()
        {
            // Read once per instance at construction, so a later change to the discovery
            // configuration does not affect an existing client.
            IsOAuthEnabled = DiscoveryServiceProvider.Instance.ServiceClient.Configuration.IsOAuthEnabled;
        }

        /// <summary>
        /// Zero, the default, means 100 seconds in PostJsonAsync; any other value is used as the
        /// cancellation delay for each request.
        /// </summary>
        public TimeSpan Timeout { get; set; }

        protected bool IsOAuthEnabled { get; set; }

        /// <summary>
        /// The base URI of the XO query service.
        /// </summary>
        protected static Uri ServiceUri { get; set; }

        /// <summary>
        /// The 'query' URI of the XO query service.
        /// </summary>
        protected static Uri QueryUri
        {
            get
            {
                string basePath = ServiceUri?.ToString().TrimEnd('/');
                return new Uri(string.Format("{0}/v1/query", basePath));
            }
        }

        /// <summary>
        /// The 'analytics' URI of the XO query service.
        /// </summary>
        protected Uri AnalyticsUri
        {
            get
            {
                string basePath = ServiceUri?.ToString().TrimEnd('/');
                return new Uri(string.Format("{0}/v1/analytics", basePath));
            }
        }

        /// <summary>
        /// The 'triggertypes' URI of the XO query service.
        /// </summary>
        protected Uri TriggerTypeUri => new Uri(QueryUri, "triggertypes");

        /// <summary>
        /// A new settings object on each read. Property names are camel-cased, enums are written as
        /// strings, unknown JSON members are ignored, and errors are logged and swallowed by
        /// HandleJsonError.
        /// </summary>
        protected JsonSerializerSettings JsonSettings
        {
            get
            {
                return new JsonSerializerSettings
                {
                    Formatting = Formatting.None,
                    ContractResolver = new CamelCasePropertyNamesContractResolver(),
                    Converters = {new StringEnumConverter()},
                    Error = HandleJsonError,
                    // See https://www.newtonsoft.com/json/help/html/T_Newtonsoft_Json_MissingMemberHandling.htm
                    // Generally, TSM and XO are and should not be perfectly in sync.
                    MissingMemberHandling = MissingMemberHandling.Ignore,
                };
            }
        }

        /// <summary>
        /// Setting Handled tells Json.NET to skip the faulty member and carry on, so one bad value
        /// produces a warning with its JSON path instead of failing the whole (de)serialization.
        /// </summary>
        private static void HandleJsonError(object sender, ErrorEventArgs e)
        {
            Logger.Write(TraceEventType.Warning,
                "An issue was found during JSON (de-)serialization. " +
                "Object: {0}. Issue: {1}.", e.ErrorContext.Path, e.ErrorContext.Error.Message);
            e.ErrorContext.Handled = true;
        }

        /// <summary>
        /// parameters must not be null, because QueryParser.Parse throws ArgumentNullException for
        /// null. An fh_view_size entry is removed from the criteria and becomes
        /// QueryAttributes.MaxSize; for example "fh_view_size=5&amp;color=red" yields one color
        /// criteria and MaxSize 5.
        /// </summary>
        public ResultSet ExecuteQuery(string parameters, string searchQuery, string triggers, string contextPublicationUri)
        {
            List<QueryCriteria> criteriaList = new List<QueryCriteria>();
            QueryAttributes queryAttributes = new QueryAttributes();
            CriteriaHelper.Instance.CreateCriteriaListAndQueryAttributes(parameters, searchQuery, triggers, criteriaList, queryAttributes);

            QueryBody body = new QueryBody
            {
                CriteriaList = criteriaList,
                QueryAttributes = queryAttributes
            };
            return ExecuteQuery(body);
        }

        public ResultSet ExecuteQuery(QueryBody body)
        {
            // The Benchmark covers the whole round trip, including serialization, the HTTP call
            // and deserialization.
            using (new Benchmark("The round-trip request took a total of {0} ms."))
            {
                ResultSet resultSet = Query(body);
                // The null-conditional chain logs 0 for a null result set or for null lists.
                Logger.Write(TraceEventType.Information, "The query returned {0} promotion(s) and {1} item(s).",
                    resultSet?.Promotions?.Count ?? default(int), resultSet?.Items?.Count ?? default(int));

                return resultSet;
            }
        }

        public bool TrackView(ExperimentDimensions experimentDimensions, AnalyticsMetaData metaData)
        {
            return RaiseTrackEvent("View", experimentDimensions, metaData);
        }

        public bool TrackConversion(ExperimentDimensions experimentDimensions, AnalyticsMetaData metaData)
        {
            return RaiseTrackEvent("Conversion", experimentDimensions, metaData);
        }

        /// <summary>
        /// Returns false without sending anything when experimentDimensions is null, and false on
        /// any non-success status. The response body is never read. Exceptions from sending, such
        /// as cancellation after Timeout, are not caught here.
        /// </summary>
        public bool RaiseTrackEvent(string eventType, ExperimentDimensions experimentDimensions, AnalyticsMetaData metaData)
        {
            if (experimentDimensions == null)
            {
                Logger.Write(TraceEventType.Error, "Track event '{0}' could not be recorded. No experiment dimensions were passed.", eventType);
                return false;
            }

            var request = new AnalyticsRequest
            {
                EventType = eventType,
                ExperimentDimensions = experimentDimensions,
                Metadata = metaData
            };

            string json;
            using (new Benchmark("Serializing analytics request to JSON took {0} ms."))
            {
                // Serialized once, so the same JSON string is both logged and posted.
                json = request.Serialise();
            }

            Logger.Write(TraceEventType.Verbose, "Tracking Experiment event. Analytics request JSON: {0}", json);

            HttpResponseMessage response;
            using (new Benchmark("The analytics request to the Query service took {0} ms."))
            {
                // SetAuthenticationHeader is passed as the pre-action, so each tracking request
                // gets the OAuth header when IsOAuthEnabled is set.
                response = AsyncHelper.RunSync(
                    () => PostJsonAsync(AnalyticsUri.ToString(), json, SetAuthenticationHeader));
            }

            if (!response.IsSuccessStatusCode)
            {
                Logger.Write(TraceEventType.Error, $"Query service returned status code {(int)response.StatusCode} ({response.StatusCode})");
                return false;
            }

            return true;
        }

        /// <summary>
        /// On a success status, returns whatever ResultSet.Deserialize produces. On any other
        /// status, logs the code and returns ResultSet.Empty instead of throwing, so callers always
        /// get a result set for HTTP errors. Network failures and cancellation still propagate.
        /// </summary>
        protected ResultSet Query(QueryBody body)
        {
            Logger.Write(TraceEventType.Verbose, "Contacting XO Query service: {0}", QueryUri);

            // Serialize to JSON once to be able to log the request JSON.
            string json;
            using (new Benchmark("Serializing to JSON took {0} ms."))
            {
                // The body is serialized exactly once; the logged JSON is the same string that is
                // sent.
                json = body.Serialise();
            }

            Logger.Write(TraceEventType.Verbose, "Query JSON: {0}", json);

            // We make this request synchronous here to keep the rest of the code synchronous as well for now.
            HttpResponseMessage response;
            using (new Benchmark("The request to the Query service took {0} ms."))
            {
                response = AsyncHelper.RunSync(
                    () => PostJsonAsync(QueryUri.ToString(), json, SetAuthenticationHeader));
            }

            // Handle any errors
            if (response.IsSuccessStatusCode)
            {
                // Be aware of HTTP response codes other then 200 OK
                string responseContent = AsyncHelper.RunSync(() => response.Content.ReadAsStringAsync());
                ResultSet resultSet;
                using (new Benchmark("Deserializing the response JSON took {0} ms."))
                {
                    // Only reached on a success status; the content is read as a string first and
                    // then parsed.
                    resultSet = ResultSet.Deserialize(responseContent);
                }

                return resultSet;
            }

            // Logs both the numeric and the named status, for example "404 (NotFound)".
            Logger.Write(TraceEventType.Error, $"Query service returned status code {(int)response.StatusCode} ({response.StatusCode})");
            // Not the best error handling strategy ever, but for now it will do. The caller will have to deal with
            // an empty result set to prevent things from breaking.
            return ResultSet.Empty;
        }

        /// <summary>
        /// Creates a fresh cancellation token per call, so each request gets its own deadline,
        /// counted from before the send. For example, Timeout 5s cancels after 5 seconds, and
        /// Timeout zero cancels after 100 seconds. The body is sent as UTF-8 application/json.
        /// preAction runs before sending so it can add headers; it must not be null.
        /// </summary>
        public Task<HttpResponseMessage> PostJsonAsync(string uri, string json, Action<HttpRequestMessage> preAction)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            cancellationTokenSource.CancelAfter(Timeout != TimeSpan.Zero ? Timeout : TimeSpan.FromSeconds(100));

            var content = new StringContent(json, Encoding.UTF8, ApplicationTypeJson);
            var requestMessage = new HttpRequestMessage(HttpMethod.Post, uri) { Content = content};

            preAction.Invoke(requestMessage);

            return Client.SendAsync(requestMessage, cancellationTokenSource.Token);
        }

        /// <summary>
        /// Caching is disabled on the discovery query, so the capability is fetched fresh. Only the
        /// first SmartTargetQueryCapability is used; if there is none, InvalidOperationException is
        /// thrown. Its URI must be absolute.
        /// </summary>
        private static Uri GetQueryServiceUri()
        {
            var query = new ODataClientQuery
            {
                AllowCaching = false
            };
            var queryCap = DiscoveryServiceProvider.Instance.ServiceClient.CreateQuery<SmartTargetQueryCapability>(query).FirstOrDefault();
            if (queryCap == null)
            {
                throw new InvalidOperationException(Resources.ErrNoQueryCapability);
            }
            return new Uri(queryCap.URI);
        }

        /// <summary>
        /// Reads the header name and value from the discovery token provider on every request, so
        /// each call uses the provider's current value. With OAuth disabled, the request is left
        /// unchanged.
        /// </summary>
        private void SetAuthenticationHeader(HttpRequestMessage request)
        {
            if (IsOAuthEnabled)
            {
                Logger.Write(TraceEventType.Verbose, "Setting authorization header...");
                var tokenProvider = DiscoveryServiceProvider.Instance.ServiceClient.TokenProvider;
                request.Headers.Add(tokenProvider.AuthRequestHeaderName, tokenProvider.AuthRequestHeaderValue);
            }
            else
            {
                Logger.Write(TraceEventType.Verbose, "Not using authentication.");
            }
        }
    }
}
