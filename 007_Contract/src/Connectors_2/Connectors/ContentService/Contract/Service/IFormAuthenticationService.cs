using System;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;

namespace Garletor.Connectors.ContentService.Contract.Service;

/// <summary>
/// Form authentication
/// </summary>
[CLSCompliant(true)]
public interface IFormAuthenticationService
{
    /// <summary>
    /// Refresh token 
    /// </summary>
    /// <param name="token"></param>
    /// <param name="returnUri"></param>
    Task<OAuthToken> RefreshToken(OAuthToken token, Uri returnUri, CancellationToken cancellationToken = default);

    /// <summary>
    /// Authenticate
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<OAuthToken> Authenticate(CancellationToken cancellationToken = default);

    /// <summary>
    /// Disconnect
    /// </summary>
    /// <param name="token"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task Disconnect(OAuthToken token, CancellationToken cancellationToken = default);

    /// <summary>
    /// Check if token is authenticated
    /// </summary>
    /// <param name="token"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> IsAuthenticated(OAuthToken token, CancellationToken cancellationToken = default);
}
