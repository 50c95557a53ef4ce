using System.Collections.Generic;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Tridion.ConnectorFramework.Contracts.Connector
{
    /// <summary>
    /// Defines an API to interact with the CMS.
    /// </summary>
    public interface IConnector
    {
        /// <summary>
        /// Connector name from configuration.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Connector namespaceId from configuration.
        /// </summary>
        string NamespaceId { get; }

        /// <summary>
        /// Retrieves the root of structures.
        /// </summary>
        /// <param name="localeId">Locale to return any localized fields.</param>
        /// <returns>Container that is the root of the repository.</returns>
        Task<IContainerEntity> GetRoot(string localeId = null);

        /// <summary>
        /// Initializes the connector.
        /// </summary>
        /// <param name="namespaceId">Unique identifier of this connector.</param>
        /// <param name="configuration">Name value pairs from configuration.</param>
        /// <param name="logger">Contains the logging object.</param>
        /// <param name="connectorManagerCapabilities">A set of services that are available to connectors for this framework.</param>
        /// <returns>Nothing.</returns>
        Task Initialize(string namespaceId, IConnectorConfiguration configuration, IConnectorLogger logger, IList<IConnectorManagerCapability> connectorManagerCapabilities);

        /// <summary>
        /// Connects and discovers information about the CMS.
        /// </summary>
        /// <returns>Nothing</returns>
        Task Start();

        /// <summary>
        /// Disconnects from the CMS.
        /// </summary>
        /// <returns>Nothing</returns>
        Task Stop();

        /// <summary>
        /// Returns information that describes schemas and capabilities for all entities.
        /// </summary>
        IEnumerable<IConnectorCapabilityMetadata> CapabilityMetadata { get; }

        /// <summary>
        /// Retrieves an API that serves a capability in a specific context.
        /// </summary>
        /// <param name="name">Unique name of the capability, returned from getCapabilityMetadata</param>
        /// <param name="entityType">Entity type the capability is associated with</param>
        /// <param name="entityIdentity">The specific entity the capability is associated with</param>
        /// <param name="context">The call context.</param>
        Task<IConnectorCapability> GetCapability(string name, string entityType = null,
            IEntityIdentity entityIdentity = null, IConnectorContext context = null);
    }
}
