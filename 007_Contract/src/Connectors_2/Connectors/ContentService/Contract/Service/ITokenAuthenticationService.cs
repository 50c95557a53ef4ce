using System;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;

namespace Garletor.Connectors.ContentService.Contract.Service;

/// <summary>
/// Token authentication
/// </summary>
[CLSCompliant(true)]
public interface ITokenAuthenticationService
{
    /// <summary>
    /// Refresh token 
    /// </summary>
    /// <param name="token"></param>
    /// <param name="returnUri"></param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<OAuthToken> RefreshToken(OAuthToken token, Uri returnUri, CancellationToken cancellationToken = default);
    
    /// <summary>
    /// Authenticate
    /// </summary>
    /// <param name="code">authentication code</param>
    /// <param name="returnUri">authentication return uri</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<OAuthToken> Authenticate(string code, Uri returnUri, CancellationToken cancellationToken = default);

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
