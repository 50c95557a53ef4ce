using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Connector
{
    /// <summary>
    /// Describes the capabilities available for a namespace.
    /// </summary>
    public interface IConnectorCapabilityMetadata : IValueObject
    {
        /// <summary>
        /// Uniquely identifies where the entity is published.
        /// </summary>
        string NamespaceId { get; }
        /// <inheritdoc cref="IConnectorCapabilityReference"/>
        IEnumerable<IConnectorCapabilityReference> Capabilities { get; }       
    }
}
