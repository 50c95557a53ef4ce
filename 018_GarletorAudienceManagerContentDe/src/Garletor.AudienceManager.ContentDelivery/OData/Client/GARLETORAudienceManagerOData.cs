using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.OData.Client;
using Newtonsoft.Json.Linq;

namespace Garletor.AudienceManager.ContentDelivery.OData.Client
{
    /// <summary>
    /// The Audience Manager OData service context: sends the function and action requests (JSON) to the service root.
    /// </summary>
    internal class GARLETORAudienceManagerOData
    {
        private static readonly HttpClient Http = new HttpClient();

        public GARLETORAudienceManagerOData(Uri serviceRoot)
        {
            BaseUri = new Uri(serviceRoot.ToString().TrimEnd('/') + "/");
        }

        public Uri BaseUri { get; private set; }

        public event EventHandler<BuildingRequestEventArgs> BuildingRequest;

        /// <summary>
        /// Sends the request and returns the "value" of the answer; an OData error becomes an exception carrying its message.
        /// </summary>
        internal JToken Send(HttpMethod method, string relativeUri, JObject body)
        {
            var headers = new Dictionary<string, string> { { "Accept", "application/json" }, { "OData-Version", "4.0" } };
            var args = new BuildingRequestEventArgs(new Uri(BaseUri, relativeUri), headers);
            var handler = BuildingRequest;
            if (handler != null)
            {
                handler(this, args);
            }

            var request = new HttpRequestMessage(method, args.RequestUri);
            foreach (var header in headers)
            {
                request.Headers.TryAddWithoutValidation(header.Key, header.Value);
            }
            if (body != null)
            {
                request.Content = new StringContent(body.ToString(Newtonsoft.Json.Formatting.None), Encoding.UTF8, "application/json");
            }

            // off the caller's synchronization context (a web request's), so that blocking on the answer cannot deadlock
            var response = Task.Run(() => Http.SendAsync(request)).GetAwaiter().GetResult();
            var text = Task.Run(() => response.Content.ReadAsStringAsync()).GetAwaiter().GetResult();
            if (!response.IsSuccessStatusCode)
            {
                string message = text;
                try
                {
                    message = (string)JObject.Parse(text)["error"]["message"] ?? text;
                }
                catch (Exception)
                {
                }
                throw new InvalidOperationException("An error occurred while processing this request.",
                    new InvalidOperationException(message));
            }
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            return JObject.Parse(text)["value"];
        }
    }
}
