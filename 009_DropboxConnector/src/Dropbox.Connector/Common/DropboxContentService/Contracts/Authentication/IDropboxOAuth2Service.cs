/*
 * OAuth contract implemented by DropboxDefaultContentService. It covers code exchange, refresh
 * with or without a redirect URI, disconnect, and two IsAuthenticated overloads; in that
 * implementation the string overload asks the server and the token overload checks locally.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;

namespace Garletor.Connectors.DropboxContentService.Contracts.Authentication
{
	public interface IDropboxOAuth2Service
	{
		Task<OAuthToken> RefreshToken(string refreshToken, Uri returnUri,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<OAuthToken> RefreshToken(string refreshToken,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<OAuthToken> Authenticate(string code, Uri returnUri,
			CancellationToken cancellationToken = default(CancellationToken));

		Task Disconnect(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken));
		Task<bool> IsAuthenticated(string token, CancellationToken cancellationToken = default(CancellationToken));

		Task<bool> IsAuthenticated(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken));
	}
}
