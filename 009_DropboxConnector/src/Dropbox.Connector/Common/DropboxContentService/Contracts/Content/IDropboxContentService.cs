/*
 * Declares content operations that take an OAuthToken and address items by ContentIdentity:
 * download, thumbnail download, folder creation, folder and file info, listing, and content
 * update.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.ContentService.Contract;

namespace Garletor.Connectors.DropboxContentService.Contracts.Content
{
	public interface IDropboxContentService
	{
		Task<Stream> Download(Common.Contract.Authorization.OAuthToken token, ContentIdentity identity,
			CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// The cancellation parameter here is named cancellation rather than cancellationToken,
		/// which matters to callers passing it by name.
		/// </summary>
		Task<ConnectedFileSystemEntry> CreateNewFolder(Common.Contract.Authorization.OAuthToken token,
			ContentIdentity identity, CancellationToken cancellation = default(CancellationToken));

		Task<Stream> DownloadThumbnail(Common.Contract.Authorization.OAuthToken token, ContentIdentity identity,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<ConnectedFolder> GetFolderInfo(Common.Contract.Authorization.OAuthToken token, ContentIdentity identity,
			CancellationToken cancellationToken = default(CancellationToken));

		Task<ConnectedFile> GetFileInfo(Common.Contract.Authorization.OAuthToken token, ContentIdentity identity,
			CancellationToken cancellationToken = default(CancellationToken));

		/// <summary>
		/// The identity can be omitted, in which case default(ContentIdentity) is passed.
		/// </summary>
		Task<List<ConnectedFileSystemEntry>> GetContentInfoList(Common.Contract.Authorization.OAuthToken token,
			ContentIdentity identity = default(ContentIdentity),
			CancellationToken cancellationToken = default(CancellationToken));

		Task<ConnectedFile> UpdateContent(Common.Contract.Authorization.OAuthToken token, ContentIdentity identity, string languageFileName,
			Stream content, CancellationToken cancellationToken = default(CancellationToken));
	}
}
