/*
 * Adds to a CMS entity an icon and a thumbnail, each a binary reference, plus a string ETag for
 * the thumbnail.
 */
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.ContentManager
{
    public interface IContentManagerItem : IEntity
    {
        /// <inheritdoc cref="IBinaryReference"/>
        IBinaryReference Icon { get; }
        /// <inheritdoc cref="IBinaryReference"/>
        IBinaryReference Thumbnail { get; }

        string ThumbnailETag { get; }
    }
}
