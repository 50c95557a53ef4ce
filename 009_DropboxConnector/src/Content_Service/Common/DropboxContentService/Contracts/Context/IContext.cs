/*
 * Combines the content context and the token authentication context, and adds a remote
 * authentication check for a raw access-token string and a refresh by refresh-token string.
 */
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.ContentService.Contract.Context;

namespace Garletor.Connectors.DropboxContentService.Contracts.Context
{
	public interface IContext : IContentContext, ITokenAuthenticationContext
	{
		Task<bool> IsAuthenticated(string accessToken,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<OAuthToken> RefreshToken(string refreshToken,
			CancellationToken cancellationToken = default(CancellationToken));
	}
}
