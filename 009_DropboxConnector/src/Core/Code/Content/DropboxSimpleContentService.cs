/*
 * Supports the direct access-token mode of the Dropbox connector. Authenticate checks a supplied
 * access token with a list_folder request through GetMetadata and wraps it in an OAuthToken, while
 * disconnect, the validity check and refresh stay local. It uses the same BaseContentService
 * configurationItem and clientService as the OAuth variant.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.Core.Content;
using Garletor.Connectors.DropboxContentService.Contracts.Authentication;
using Garletor.Connectors.DropboxContentService.Contracts.Content;
using Garletor.Connectors.DropboxContentService.Contracts.Models;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.DropboxContentService.Contracts.Client;
using Garletor.Connectors.ContentService;

namespace Garletor.Connectors.DropboxContentService.Content
{
	public class DropboxSimpleContentService : BaseContentService, IDropboxSimpleContentService, IDropboxTokenService
	{
		public DropboxSimpleContentService(ConfigurationItem configurationItem) : base(configurationItem)
		{

		}

		/// <summary>
		/// GetMetadata throws on any non-success status, so reaching the token construction means
		/// the probe succeeded; its response is discarded. The token is typed DeveloperToken and
		/// expires one year after the current UTC time. Any failure, cancellation included, is
		/// wrapped as ConnectorAuthenticationException.
		/// </summary>
		public async Task<OAuthToken> Authenticate(string accessToken, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (string.IsNullOrWhiteSpace(accessToken))
				throw new ConnectorAuthenticationException($"Authenticate. accessToken={accessToken}");
			try
			{
				string url = $"{configurationItem.HostUrl}/list_folder";
				string payload = JsonConvert.SerializeObject(new DropboxPathHeader() { Path = string.Empty});
				await clientService.GetMetadata(accessToken, payload, url, cancellationToken).ConfigureAwait(false);
				var oAuthToken = new OAuthToken()
				{
					AccessToken = accessToken,
					CreationDate = DateTime.UtcNow,
					TokenType = "DeveloperToken",
					ExpiryDate = DateTime.UtcNow.AddYears(1)
				};
				return oAuthToken;
			}
			catch (Exception ex)
			{
				throw new ConnectorAuthenticationException("Authenticate failed.", ex);
			}
		}

		/// <summary>
		/// Does nothing; no token is revoked remotely.
		/// </summary>
		public void Disconnect(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken))
		{
		}

		/// <summary>
		/// Checks only token.IsValid(), with no configuration check and no request.
		/// </summary>
		public Task<bool> IsAuthenticated(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken))
		{
				return Task.FromResult(token.IsValid());
		}

		/// <summary>
		/// Makes no request and returns a new instance copying AccessToken, CreationDate,
		/// ExpiryDate, Scope and TokenType, so the expiry is not extended.
		/// </summary>
		public OAuthToken RefreshToken(OAuthToken authToken, CancellationToken cancellationToken = default(CancellationToken))
		{
			return new OAuthToken()
			{
				AccessToken = authToken.AccessToken,
				CreationDate = authToken.CreationDate,
				ExpiryDate = authToken.ExpiryDate,
				Scope = authToken.Scope,
				TokenType = authToken.TokenType,
			};
		}
	}
}
