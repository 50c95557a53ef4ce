using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Connector
{
    /// <summary>
    /// Reference to a connector capability; specifies the canonical name of the capability and its implementation.
    /// </summary>
    public interface IConnectorCapabilityReference: IValueObject
    {
        /// <summary>
        /// Unique name of the capability, returned from getCapabilityMetadata.
        /// </summary>
        string Name { get; }   
        /// <summary>
        /// The service that provides the capability.
        /// </summary>
        IConnectorCapability Capability { get; } 
    }
}
