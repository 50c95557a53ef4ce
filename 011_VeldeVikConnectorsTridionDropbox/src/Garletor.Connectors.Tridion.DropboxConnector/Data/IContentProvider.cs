/*
 * Declares the Dropbox operations the connector uses: an authentication check, single file and
 * folder lookup, listing a folder or the root as framework entities, and a stream download
 * addressed by entity id, display path and download context.
 */
using Garletor.Connectors.DropboxContentService.Contracts.Models;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts;

namespace Garletor.Connectors.Tridion.DropboxConnector.Data
{
    public interface IContentProvider
    {
        Task EnsureAuthentication(CancellationToken cancellationToken = default);

        Task<IEntity> GetFile(IEntityIdentity fileIdentity, CancellationToken cancellationToken = default);

        Task<IEntity> GetFolder(IEntityIdentity identity, CancellationToken cancellationToken = default);


        Task<System.Collections.Generic.List<IEntity>> GetContents(IEntityIdentity parentIdentity,
            CancellationToken cancellationToken = default);

        Task<System.Collections.Generic.List<IEntity>> GetRootContents(IEntityIdentity parentIdentity,
            CancellationToken cancellationToken = default);

        Task<Stream> Download(string entityId, string displayPath, DownloadContextType contextType,
            CancellationToken cancellationToken = default);
    }
}
