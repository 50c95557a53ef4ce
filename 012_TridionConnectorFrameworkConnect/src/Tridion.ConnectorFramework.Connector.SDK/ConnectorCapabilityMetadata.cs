using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Connector;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Defines the metadata for a connector capability.
    /// </summary>
    public class ConnectorCapabilityMetadata : IConnectorCapabilityMetadata
    {
        /// <summary>
        /// Both properties stay null when this constructor is used.
        /// </summary>
        public ConnectorCapabilityMetadata()
        {
        }

        /// <summary>
        /// Constructs the connector capability metadata.
        /// </summary>
        /// <param name="namespaceId">The namespace Id.</param>
        /// <param name="capabilities">The list of capabilities that the connector supports.</param>
        public ConnectorCapabilityMetadata(string namespaceId, IList<IConnectorCapability> capabilities)
        {
            NamespaceId = namespaceId;
            // One implementation yields one reference per capability interface, and all of them
            // are flattened into one list. Names are de-duplicated only within a single
            // implementation, so two implementations may both contribute the same name.
            var capabilityList = new List<IConnectorCapabilityReference>();
            foreach(IConnectorCapability capability in capabilities)
            {
                capabilityList.AddRange(ConnectorCapabilityReference.ExtractCapabilitiesFromImplementation(capability));
            }
            Capabilities = capabilityList;
        }

        /// <inheritdoc />
        public string NamespaceId { get; set; }


        /// <inheritdoc />
        public IEnumerable<IConnectorCapabilityReference> Capabilities { get; set; }
    }
}
