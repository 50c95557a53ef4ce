using System;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;

namespace Garletor.Connectors.ContentService.Contract.Context;

/// <summary>
/// Token authentication context
/// </summary>
[CLSCompliant(true)]
public interface ITokenAuthenticationContext
{
    /// <summary>
    /// Gets Authentication entity
    /// </summary>
    AuthenticationEntity AuthenticationEntity { get; }

    /// <summary>
    /// Disconnect
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task Disconnect(CancellationToken cancellationToken = default);

    /// <summary>
    /// Check if authentication is performed
    /// </summary>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<bool> IsAuthenticated(CancellationToken cancellationToken = default);

    /// <summary>
    /// Initiate authentication
    /// </summary>
    /// <param name="code">authentication code</param>
    /// <param name="returnUri">authentication return uri</param>
    /// <param name="cancellationToken"></param>
    /// <returns></returns>
    Task<OAuthToken> Authenticate(string code, Uri returnUri, CancellationToken cancellationToken = default);
}
