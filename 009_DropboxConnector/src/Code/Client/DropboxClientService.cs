/*
 * Wraps the Dropbox connector's HTTP calls. It covers OAuth code exchange and token refresh
 * against the configured bearer-token URL, plus bearer-authorized POSTs for disconnect, download,
 * upload, metadata, an authorization probe and delete. Each public method builds its own
 * HttpClient, mostly through GetHttpClient, and disposes it when the call ends; only the read-only
 * configurationItem is shared between calls. Most methods read the response body before checking
 * the status, so on failure the body becomes the message of the thrown Exception and the original
 * error becomes its inner exception. Download and CheckIfAccessIsAuthorized do not follow that
 * pattern.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Mime;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.Core.Content;
using Garletor.Connectors.DropboxContentService.Contracts.Client;
using Garletor.Connectors.DropboxContentService.Contracts.Models;

namespace Garletor.Connectors.DropboxContentService.Client
{
	public class DropboxClientService : IDropboxClientService
	{
		/// <summary>
		/// Supplies BearerTokenUrl, ClientId and ClientSecret for the token calls and is never
		/// reassigned after construction.
		/// </summary>
		private readonly ConfigurationItem configurationItem;

		public DropboxClientService(ConfigurationItem configurationItem)
		{
			this.configurationItem = configurationItem;
		}

	    /// <summary>
	    /// Exchanges an authorization code for a token by posting a form with
	    /// grant_type=authorization_code, the code and the redirect URI, authenticated as Basic
	    /// with the client credentials set by GetHttpClient(true).
	    /// </summary>
	    public async Task<OAuthToken> Authenticate(string code, Uri returnUri,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = GetHttpClient(true))
			{
				var content = PrepareOAuthTokenRequestContent(code, returnUri);
				using (var response = await client.PostAsync(configurationItem.BearerTokenUrl, content, cancellationToken)
					.ConfigureAwait(false))
				{
					// The body is read before the status check so it can become the exception
					// message. A JSON deserialization failure on a successful response is wrapped
					// the same way, with the body as the message.
					var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					try
					{
						response.EnsureSuccessStatusCode();
						return JsonHelper.Deserialize<OAuthToken>(result, false);
					}
					catch (Exception ex)
					{
						throw new Exception(result, ex);
					}
				}
			}
		}

		/// <summary>
		/// Refresh without a redirect URI. It uses a bare HttpClient, so no decompression is
		/// configured, and it adds the Basic credential header by hand through
		/// GetAuthorizationHeader, which encodes with UTF-8 where GetHttpClient uses ASCII.
		/// </summary>
		public async Task<OAuthToken> RefreshToken(string refreshToken,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = new HttpClient())
			{
				var content = PrepareOAuthRefreshRequestContent(refreshToken);
				client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/x-www-form-urlencoded"));
				client.DefaultRequestHeaders.Add("Authorization", GetAuthorizationHeader(configurationItem.ClientId, configurationItem.ClientSecret));
				string url = configurationItem.BearerTokenUrl;
				using (var response = await client.PostAsync(url, content, cancellationToken)
					.ConfigureAwait(false))
				{
					var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					try
					{
						response.EnsureSuccessStatusCode();
						return JsonHelper.Deserialize<OAuthToken>(result, false);
					}
					catch (Exception ex)
					{
						throw new Exception(result, ex);
					}
				}
			}
		}

		/// <summary>
		/// Refresh variant that also sends redirect_uri; the client credentials come from
		/// GetHttpClient(true).
		/// </summary>
		public async Task<OAuthToken> RefreshToken(string refreshToken, Uri returnUri,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = GetHttpClient(true))
			{
				var content = PrepareOAuthRefreshRequestContent(refreshToken,returnUri);
				string url = configurationItem.BearerTokenUrl;
				using (var response = await client.PostAsync(url, content, cancellationToken)
					.ConfigureAwait(false))
				{
					var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					try
					{
						response.EnsureSuccessStatusCode();
						return JsonHelper.Deserialize<OAuthToken>(result, false);
					}
					catch (Exception ex)
					{
						throw new Exception(result, ex);
					}
				}
			}
		}
		
		/// <summary>
		/// Posts with no body to the url the caller supplies, using the access token as bearer.
		/// Success returns nothing; any non-success status throws with the response body as the
		/// message.
		/// </summary>
		public async Task Disconnect(string accessToken, string url,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = GetHttpClient(false))
			{
				client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
				using (var response =
					await client.PostAsync(url, null, cancellationToken).ConfigureAwait(false))
				{
					var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					try
					{
						response.EnsureSuccessStatusCode();
						return;
					}
					catch (Exception ex)
					{
						throw new Exception(result, ex);
					}
				}
			}
		}

		/// <summary>
		/// Dropbox-API-Arg carries the caller's argument string unchanged. A failure status
		/// surfaces as the HttpRequestException from EnsureSuccessStatusCode, with no response body
		/// attached; on success the whole body is buffered in memory and returned as bytes.
		/// </summary>
		public async Task<byte[]> Download(string accessToken, string dropboxCustomHeaderValue, string url,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = GetHttpClient(false))
			{
				client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
				client.DefaultRequestHeaders.Add("Dropbox-API-Arg", dropboxCustomHeaderValue);
				using (var response =
					await client.PostAsync(url, null, cancellationToken).ConfigureAwait(false))
				{
					response.EnsureSuccessStatusCode();
					return await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				}
			}
		}

		public async Task<string> Upload(string accessToken, string dropboxCustomHeaderValue,
			string url, Stream fileContent, CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = GetHttpClient(false))
			{
				client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
				client.DefaultRequestHeaders.Add("Dropbox-API-Arg", dropboxCustomHeaderValue);
				// StreamContent reads the caller's stream from its current position; the stream is
				// not rewound here, and the raw response text is returned unparsed.
				var content = new StreamContent(fileContent);
				content.Headers.TryAddWithoutValidation("Content-Type", "application/octet-stream");
				using (var response =
					await client.PostAsync(url, content, cancellationToken).ConfigureAwait(false))
				{
					var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					try
					{
						response.EnsureSuccessStatusCode();
						return result;
					}
					catch (Exception ex)
					{
						throw new Exception(result, ex);
					}
				}
			}
		}

		public async Task<string> GetMetadata(string accessToken, string payload, string url,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = GetHttpClient(false))
			{
				client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
				// The payload is sent as UTF-8 JSON exactly as given, and the response text is
				// returned without parsing.
				HttpContent content = new StringContent(payload,Encoding.UTF8,"application/json");
				using (var response =
					await client.PostAsync(url, content, cancellationToken).ConfigureAwait(false))
				{
					var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					try
					{
						response.EnsureSuccessStatusCode();
						return result;
					}
					catch (Exception ex)
					{
						throw new Exception(result, ex);
					}
				}
			}
		}

		public async Task<bool> CheckIfAccessIsAuthorized(string accessToken, string payload, string url,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = GetHttpClient(false))
			{
				client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
				HttpContent content = new StringContent(payload, Encoding.UTF8, "application/json");
				using (HttpResponseMessage response = await client.PostAsync(url, content, cancellationToken).ConfigureAwait(false))
				{
					// Returns false only for HTTP 401; every other status, including 400, 409 or
					// 5xx, yields true, and no body is read. Network failures and cancellation
					// still propagate as exceptions.
					if (response.StatusCode == HttpStatusCode.Unauthorized) {
						return false;
					}
					else 
					{
						return true;
					}
				}
			}
		}

        public async Task<string> Delete(string accessToken, string fileName, string url,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			using (var client = new HttpClient())
			{
				client.DefaultRequestHeaders.Add("Authorization", $"Bearer {accessToken}");
				string bodyContentForDelete;
				// The JSON body is a DropboxPathHeader whose Path is fileName, sent as UTF-8 bytes
				// with Content-Type application/json through a plain HttpClient rather than
				// GetHttpClient.
				bodyContentForDelete = JsonConvert.SerializeObject(new DropboxPathHeader() { Path =  fileName});
				var content = new ByteArrayContent(Encoding.UTF8.GetBytes(bodyContentForDelete));
				content.Headers.ContentType= new MediaTypeHeaderValue("application/json");
				using (var response =
					await client.PostAsync(url, content, cancellationToken).ConfigureAwait(false))
				{
					var result = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
					try
					{
						response.EnsureSuccessStatusCode();
						return result;
					}
					catch (Exception ex)
					{
						throw new Exception(result, ex);
					}
				}
			}
		}

        /// <summary>
        /// Form body for a refresh that includes redirect_uri; returnUri must not be null because
        /// ToString is called on it.
        /// </summary>
        private FormUrlEncodedContent PrepareOAuthRefreshRequestContent(string refreshToken, Uri returnUri)
        {
            var parameters = new Dictionary<string, string>
            {
                {"grant_type", "refresh_token"},
                {"refresh_token", refreshToken},
                {"redirect_uri", returnUri.ToString()}
            };
            return new FormUrlEncodedContent(parameters);
        }

        private FormUrlEncodedContent PrepareOAuthRefreshRequestContent(
            string refreshToken)
        {
            var parameters = new Dictionary<string, string>
            {
                {"grant_type", "refresh_token"},
                {"refresh_token", refreshToken}
            };
            return new FormUrlEncodedContent(parameters);
        }

        /// <summary>
        /// Form body for the code exchange; as with the refresh form, a null returnUri fails on
        /// ToString.
        /// </summary>
        private FormUrlEncodedContent PrepareOAuthTokenRequestContent(string code, Uri returnUri)
        {
            var parameters = new Dictionary<string, string>
            {
                {"grant_type", "authorization_code"},
                {"code", code},
                {"redirect_uri", returnUri.ToString()}
            };
            return new FormUrlEncodedContent(parameters);
        }
        /// <summary>
        /// Example: clientId abc and clientSecret xyz give abc:xyz, which is sent as Basic
        /// YWJjOnh5eg==.
        /// </summary>
        private string GetAuthorizationHeader(string clientId, string clientSecret)
        {
            string credentials = clientId + ":" + clientSecret;
            return "Basic " + Base64Encode(credentials);
        }

        private string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        /// <summary>
        /// Creates a new handler and client on each call, enabling gzip/deflate decompression and
        /// redirects where the handler supports them; the caller owns and disposes the returned
        /// client. With withAuthorizationHeader the client carries Basic auth of
        /// ClientId:ClientSecret encoded as ASCII, so any non-ASCII character becomes '?'.
        /// </summary>
        private HttpClient GetHttpClient(bool withAuthorizationHeader)
		{
			var handler = new HttpClientHandler();
			if (handler.SupportsAutomaticDecompression)
			{
				handler.AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip;
			}
			if (handler.SupportsRedirectConfiguration)
			{
				handler.AllowAutoRedirect = true;
			}
			var client = new HttpClient(handler);
			if (withAuthorizationHeader)
			{
				client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic",
					Convert.ToBase64String(Encoding.ASCII.GetBytes($"{configurationItem.ClientId}:{configurationItem.ClientSecret}")));
			}
			return client;
		}
	}
}
