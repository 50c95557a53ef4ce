/*
 * Implements the OAuth side of the Dropbox connector on top of BaseContentService, using the
 * configurationItem and clientService it provides. The public calls first check their inputs and
 * configurationItem.IsValid(), then delegate to clientService. Failures are converted into
 * ConnectorAuthenticationException or ConnectorException, with the configuration's Info() in the
 * message. IsAuthenticated(string) probes the remote list_folder endpoint, whereas
 * IsAuthenticated(OAuthToken) decides locally from token.IsValid().
 */
using System;
using System.IO;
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
	public class DropboxDefaultContentService : BaseContentService, IDropboxDefaultContentService, IDropboxOAuth2Service
	{
		public DropboxDefaultContentService(ConfigurationItem configurationItem) : base(configurationItem)
		{
		}


		/// <summary>
		/// A blank code or an invalid configuration fails before any request. The exchange sends
		/// configurationItem.RedirectUrl as the redirect URI, and returnUri appears only in the
		/// failure message. RedirectUrl must parse as an absolute Uri; otherwise the constructor's
		/// exception is wrapped like any other failure.
		/// </summary>
		public async Task<OAuthToken> Authenticate(string code, Uri returnUri, CancellationToken cancellationToken = default(CancellationToken))
		{

			if (string.IsNullOrWhiteSpace(code) || !configurationItem.IsValid())
				throw new ConnectorAuthenticationException($"Authenticate. Code={code} {configurationItem.Info()}");
			try
			{
				return await clientService.Authenticate(code, new Uri(configurationItem.RedirectUrl), cancellationToken).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				throw new ConnectorAuthenticationException($"Authenticate failed. code={code} returnUri={returnUri} {configurationItem.Info()}", ex);
			}
		}

		/// <summary>
		/// Refreshes without a redirect URI. A blank refresh token or an invalid configuration
		/// throws before any request, and the failure message omits the refresh token itself.
		/// </summary>
		public async Task<OAuthToken> RefreshToken(string refreshToken, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (string.IsNullOrWhiteSpace(refreshToken) || !configurationItem.IsValid())
				throw new ConnectorAuthenticationException($"RefreshToken failed. refreshToken={refreshToken} {configurationItem.Info()}");
			try
			{
				return await clientService.RefreshToken(refreshToken, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				throw new ConnectorAuthenticationException($"RefreshToken failed. {configurationItem.Info()}", ex);
			}
		}

		public async Task<OAuthToken> RefreshToken(string refreshToken, Uri returnUri, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (string.IsNullOrWhiteSpace(refreshToken) || !configurationItem.IsValid())
				throw new ConnectorAuthenticationException($"RefreshToken failed. refreshToken={refreshToken} returnUri={returnUri} {configurationItem.Info()}");
			try
			{
				return await clientService.RefreshToken(refreshToken,returnUri, cancellationToken).ConfigureAwait(false);
			}
			catch (Exception ex)
			{
				throw new ConnectorAuthenticationException($"RefreshToken failed. returnUri={returnUri} {configurationItem.Info()}", ex);
			}
		}

		/// <summary>
		/// An invalid token is ignored and no request is made. A ConnectorException passes through
		/// unchanged, while any other failure, including the plain Exception thrown by the client,
		/// is wrapped with token.Info().
		/// </summary>
		public async Task Disconnect(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken))
		{
			if (!token.IsValid())
				return;
			try
			{
				await clientService.Disconnect(token.AccessToken, configurationItem.DisconnectUrl, cancellationToken).ConfigureAwait(false);
			}
			catch (ConnectorException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new ConnectorException($"Disconnect {token.Info()}", ex);
			}
		}

		/// <summary>
		/// Probes access with a list_folder request for the empty path at HostUrl. The result is
		/// false only when the server answers 401, and every exception, ConnectorException
		/// included, is wrapped.
		/// </summary>
		public async Task<bool> IsAuthenticated(string token, CancellationToken cancellationToken = default(CancellationToken))
		{
			try
			{
				string url = $"{configurationItem.HostUrl}/list_folder";
				string payload = JsonConvert.SerializeObject(new DropboxPathHeader() { Path = string.Empty});
				bool isAuthorized = await clientService.CheckIfAccessIsAuthorized(token, payload, url, cancellationToken).ConfigureAwait(false);
				if (isAuthorized)
				{
					return true;
				}
				else 
				{
					return false;
				}
			}
			catch (Exception ex)
			{
				throw new ConnectorException("IsAuthenticated failed", ex);
			}
		}

		/// <summary>
		/// Makes no network call: it throws for an invalid configuration and otherwise reports
		/// token.IsValid() in an already completed task.
		/// </summary>
		public Task<bool> IsAuthenticated(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken))
		{

			if (!configurationItem.IsValid())
				throw new ConnectorAuthenticationException($"IsAuthenticated failed. Configuration invalid {configurationItem.Info()}");
			return Task.FromResult(token.IsValid());
		}
	}
}
