/*
 * Makes the raw HTTP calls for the connector: one gets an OAuth token using the configured client
 * credentials, one fetches a response body as text with a bearer token, and one downloads a body
 * into memory. Each call builds and disposes its own HttpClient through GetHttpClient, so calls
 * share no connection state; the only shared state is the configuration item given to the
 * constructor. A non-success status makes each call throw from EnsureSuccessStatusCode before the
 * body is read.
 */
using Newtonsoft.Json;
using Garletor.Connectors.BrightcoveContentService.Contracts;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Configuration;
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Garletor.Connectors.BrightcoveContentService
{
    public class BrightcoveClientService : IBrightcoveClientService
    {
        /// <summary>
        /// Source of ClientId and ClientSecret for the Basic header; the constructor rejects null,
        /// so it is always set afterwards.
        /// </summary>
        private readonly ConfigurationItem configurationItem;

        public BrightcoveClientService(ConfigurationItem configurationItem)
        {
            this.configurationItem = configurationItem ?? throw new ArgumentNullException(nameof(configurationItem));
        }

        /// <summary>
        /// Posts an empty body to url with a Basic header built from the client credentials and
        /// deserializes the JSON reply into an OAuthToken, whose AccessToken the bearer calls below
        /// expect.
        /// </summary>
        public async Task<OAuthToken> Authenticate(string url, CancellationToken cancellationToken = default(CancellationToken))
        {
            using(var client = GetHttpClient())
            {
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
                // Setting these as default headers affects only this request, because the client
                // is disposed at the end of the using block.
                client.DefaultRequestHeaders.Add("Authorization", GetAuthorizationHeader(configurationItem.ClientId, configurationItem.ClientSecret));

                using(var responseMessage = await client.PostAsync(url, new StringContent(string.Empty), cancellationToken).ConfigureAwait(false))
                {
                    responseMessage.EnsureSuccessStatusCode();
                    var result = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                    return JsonConvert.DeserializeObject<OAuthToken>(result);
                }
            }
        }

        /// <summary>
        /// Returns the body as text and leaves deserialization to the caller; the bearer token and
        /// a JSON Accept header are attached to this single request only.
        /// </summary>
        public async Task<string> Get(string url, string accessToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            using(HttpClient client = GetHttpClient())
            {
                using(HttpRequestMessage requestMessage = new HttpRequestMessage())
                {
                    requestMessage.RequestUri = new Uri(url);
                    requestMessage.Headers.Add("Authorization", "Bearer " + accessToken);
                    requestMessage.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
                    using(HttpResponseMessage responseMessage = await client.SendAsync(requestMessage, cancellationToken).ConfigureAwait(false))
                    {
                        responseMessage.EnsureSuccessStatusCode();
                        string result = await responseMessage.Content.ReadAsStringAsync().ConfigureAwait(false);
                        return result;
                    }
                }
            }
        }

        /// <summary>
        /// The response is disposed when this method returns, so the body is first copied into a
        /// MemoryStream that outlives it; the caller owns and disposes the returned stream.
        /// </summary>
        public async Task<Stream> Download(string url, string authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            using(HttpClient client = GetHttpClient())
            {
                HttpRequestMessage request = new HttpRequestMessage { RequestUri = new Uri(url) };
                request.Headers.Add("Authorization", "Bearer " + authToken);
                using(HttpResponseMessage response = await client.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    var content = await response.Content.ReadAsStreamAsync().ConfigureAwait(false);
                    var contentMemoryStream = new MemoryStream();
                    await content.CopyToAsync(contentMemoryStream).ConfigureAwait(false);
                    // Rewinds the stream so the caller reads from the first byte and not from the
                    // end position left by the copy.
                    contentMemoryStream.Position = 0;
                    contentMemoryStream.Flush();

                    return contentMemoryStream;
                }
            }
        }

        /// <summary>
        /// Builds a Basic credential from the id and secret joined by a colon; for example, "id"
        /// and "secret" give "Basic aWQ6c2VjcmV0".
        /// </summary>
        private string GetAuthorizationHeader(string clientId, string clientSecret)
        {
            var authHeader = clientId + ":" + clientSecret;
            return "Basic " + Base64Encode(authHeader);
        }

        private string Base64Encode(string plainText)
        {
            var plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(plainTextBytes);
        }

        /// <summary>
        /// Passing true for disposeHandler ties the handler's lifetime to the client, so disposing
        /// the client in each using block also releases the handler.
        /// </summary>
        private static HttpClient GetHttpClient()
        {
            var httpClientHandler = new HttpClientHandler();
            if (httpClientHandler.SupportsAutomaticDecompression)
                httpClientHandler.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;

            return new HttpClient(httpClientHandler, true);
        }
    }
}
