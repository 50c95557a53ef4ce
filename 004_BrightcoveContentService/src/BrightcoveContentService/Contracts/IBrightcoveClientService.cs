/*
 * Declares the URL-level calls the connector makes: one obtains an OAuthToken from a URL, and the
 * others pass a token string to fetch a response as text or as a download stream.
 */
using Garletor.Connectors.Common.Contract.Authorization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Garletor.Connectors.BrightcoveContentService.Contracts
{
    public interface IBrightcoveClientService
    {
        Task<OAuthToken> Authenticate(string url, CancellationToken cancellationToken = default(CancellationToken));

        Task<string> Get(string url, string accessToken, CancellationToken cancellationToken = default(CancellationToken));

        Task<Stream> Download(string url, string authToken, CancellationToken cancellationToken = default(CancellationToken));
    }
}
