/*
 * Declares a single content update addressed by a string id instead of a ContentIdentity, with the
 * file name given after the stream.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.ContentService.Contract;

namespace Garletor.Connectors.DropboxContentService.Contracts
{
	public interface IDropboxEntContentService
	{
		Task<ConnectedFile> UpdateContent(Common.Contract.Authorization.OAuthToken token, string id, Stream content, string fileName, CancellationToken cancellationToken = default(CancellationToken));
	}
}
