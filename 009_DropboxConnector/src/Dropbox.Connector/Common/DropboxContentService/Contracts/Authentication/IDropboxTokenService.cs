/*
 * Contract for the direct access-token mode implemented by DropboxSimpleContentService; Disconnect
 * and RefreshToken are synchronous there.
 */
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;

namespace Garletor.Connectors.DropboxContentService.Contracts.Authentication
{
	public interface IDropboxTokenService
	{
		Task<OAuthToken> Authenticate(string accessToken,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<bool> IsAuthenticated(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken));
		void Disconnect(OAuthToken token, CancellationToken cancellationToken = default(CancellationToken));

		OAuthToken RefreshToken(OAuthToken authToken, CancellationToken cancellationToken = default(CancellationToken));
	}
}
