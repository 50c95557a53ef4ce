using System.Collections.Generic;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.ContentManager.Capabilities
{
    /// <summary>
    /// Defines an API to work with association fragment and direct link.
    /// </summary>
    public interface ITemplateCapability : IConnectorCapability
    {
        /// <summary>
        /// Returns a fragment to embed in the content. This may be in XML, JSON, HTML, etc. and will depend on the consumer of the URL
        /// </summary>
        /// <param name="identity">Entity targeted for embedding.</param>
        /// <param name="attributes">Name value pairs defined by the association masks. For example, width, height.</param>
        /// <param name="context">Call context.</param>
        /// <returns>HTML fragment</returns>
        Task<string> GetTemplateFragment(IEntityIdentity identity, IDictionary<string, string> attributes,
            IConnectorContext context = null);

        /// <summary>
        /// Returns a URL to the published endpoint of the passed in entity.
        /// </summary>
        /// <param name="identity">Entity targeted for direct linking.</param>
        /// <param name="attributes">Name value pairs defined by the association masks. For example, width, height.</param>
        /// <param name="context">Call context.</param>
        /// <returns>Published URL</returns>
        Task<string> GetDirectLinkToPublished(IEntityIdentity identity, IDictionary<string, string> attributes,
            IConnectorContext context = null);
    }
}
