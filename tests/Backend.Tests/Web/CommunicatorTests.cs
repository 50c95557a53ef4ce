/*
 * Tests the Communicator service's batching against the running web app. One client keeps its
 * cookies for both requests. The first request, an empty batch, is refused and returns the token.
 * The second sends one call in the batch, with the token and basic credentials, and then unpacks
 * the nested JSON of the one result.
 */
using System;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Backend.Tests.Web
{
    // The Communicator batches JSON calls to the same host's services (over HTTP: it calls back into its own host).
    public class CommunicatorTests
    {
        [Fact]
        public void ABatchedCallToTheMappingsServiceComesBackWithItsResult()
        {
            using (var client = new HttpClient { BaseAddress = new Uri(WebApp.BaseUrl), Timeout = TimeSpan.FromSeconds(30) })
            {
                const string service = "/Core/Services/Communicator.svc/Invoke";
                var refused = client.PostAsync(service, new StringContent("[]")).Result; // 409 and the token cookie, kept by the client
                // The token is the value of the first cookie pair: the Set-Cookie values are
                // joined, cut at the first ';' and then at '='.
                string token = string.Join(";", refused.Headers.GetValues("Set-Cookie")).Split(';')[0].Split('=')[1];
                // Each batch entry names the target URL, the verb and the body. The body is itself
                // JSON, sent as a string value.
                var batch = new HttpRequestMessage(HttpMethod.Post, service) { Content = new StringContent(
                    "[{\"Url\":\"/Models/PublicationMappings/Services/TopologyMappingsService.svc/GetMappings\",\"HttpVerb\":\"POST\",\"Body\":\"{\\\"publicationId\\\":\\\"tcm:0-1-1\\\"}\"}]",
                    Encoding.UTF8, "application/json") };
                batch.Headers.Add("X-Tridion-Token", token);
                batch.Headers.Add("Authorization", "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes("alice:secret")));

                var results = JArray.Parse(client.SendAsync(batch).Result.Content.ReadAsStringAsync().Result);

                var result = Assert.Single(results);
                Assert.Equal(200, (int)result["StatusCode"]);
                Assert.False((bool)result["JsonError"]);
                // The result body is a JSON-encoded string: it is parsed and then unwrapped to the
                // mappings text inside.
                string mappings = JToken.Parse((string)result["Body"]).Value<string>();
                Assert.Contains("Id=\"Mapping1\"", mappings);
                Assert.Contains("Id=\"Mapping2\"", mappings);
            }
        }
    }
}
