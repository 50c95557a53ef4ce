using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;
using Tridion.ConnectorFramework.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Data
{
    /// <summary>
    /// Data access the connector uses against the product. Every call takes a cancellation token
    /// that defaults to none.
    /// </summary>
    public interface IContext
    {
        /// <summary>
        /// Ensure that the 'Authentication' between the Connector and Dependency Product is valid
        /// </summary>
        Task EnsureAuthentication(CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Entries listed at the root level under parentIdentity. Unlike GetFolderContent, it
        /// returns IList rather than List.
        /// </summary>
        Task<IList<IEntity>> GetRootContent(IEntityIdentity parentIdentity,
            CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Get folder information for either the Root, Media Collection or a folder within the tree
        /// </summary>
        Task<IEntity> GetFolderInfo(IEntityIdentity identity, CancellationToken cancellation = default(CancellationToken));

        /// <summary>
        /// Get a listing of items that exist within a folder, could be child folder or content
        /// </summary>
        Task<List<IEntity>> GetFolderContent(IEntityIdentity identity, CancellationToken cancellation = default(CancellationToken));

        /// <summary>
        /// Get information about a file.  Use this to find out detailed information about a media item within a flder
        /// </summary>
        Task<IEntity> GetFile(IEntityIdentity identity, CancellationToken cancellation = default(CancellationToken));

        /// <summary>
        /// Search for entities in the product, allows searching by root, folders or filter by query string & extension(s)
        /// </summary>
        /// <param name="filter">Entity filter</param>
        /// <param name="cancellationToken"></param>
        Task<List<IEntity>> SearchEntities(IEntityFilter filter, CancellationToken cancellationToken = default(CancellationToken));


        /// <summary>
        /// Download a file from the Product / stream media when in rich text mode
        /// </summary>
        Task<System.IO.Stream> Download(IEntityIdentity identity, DownloadContextType type, CancellationToken cancellationToken = default(CancellationToken));
    }
}
