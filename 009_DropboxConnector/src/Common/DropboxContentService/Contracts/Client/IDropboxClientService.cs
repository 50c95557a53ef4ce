/*
 * Declares the raw Dropbox HTTP operations that DropboxClientService implements: token exchange,
 * two refresh overloads, disconnect, download, upload, metadata, an authorization probe and
 * delete. Every operation except the token calls takes the bearer access token and the target url
 * from the caller, and each accepts an optional cancellation token.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;

namespace Garletor.Connectors.DropboxContentService.Contracts.Client
{
	public interface IDropboxClientService
	{
		Task<OAuthToken> Authenticate(string code, Uri returnUri,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<OAuthToken> RefreshToken(string refreshToken, Uri returnUri,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<OAuthToken> RefreshToken(string refreshToken,
			CancellationToken cancellationToken = default(CancellationToken));

		Task Disconnect(string accessToken, string url, CancellationToken cancellationToken = default(CancellationToken));

		Task<byte[]> Download(string accessToken, string dropboxCustomHeaderValue, string url,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<string> GetMetadata(string accessToken, string payload, string url,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<bool> CheckIfAccessIsAuthorized(string accessToken, string payload, string url,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<string> Upload(string accessToken, string dropboxCustomHeaderValue, string url, Stream fileContent,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<string> Delete(string accessToken, string fileName, string url,
	CancellationToken cancellationToken = default(CancellationToken));
	}
}
