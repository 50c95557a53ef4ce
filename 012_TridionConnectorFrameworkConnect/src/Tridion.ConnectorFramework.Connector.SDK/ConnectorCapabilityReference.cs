/*
 * Turns one capability implementation into a list of named references, one per capability
 * interface it implements, each holding a proxy limited to that interface. These names are what
 * ConnectorBase.GetCapabilityByName compares against.
 */
using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Connector;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Defines a connector capability.
    /// </summary>
    public class ConnectorCapabilityReference : IConnectorCapabilityReference
    {
        public ConnectorCapabilityReference(Type capabilityClass, IConnectorCapability capability)
        {
            Name = capabilityClass.Name.Replace("Capability", "");
            if(Name.StartsWith("I"))
            {
                Name = Name.Substring(1);
            }
            Capability = ConnectorCapabilityProxy.Create(capabilityClass, capability);
        }

        /// <summary>
        /// Gets the name of the connector capability.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Gets the connector capability.
        /// </summary>
        public IConnectorCapability Capability { get; }

        /// <summary>
        /// Extracts the connector capabilities exposed by the connector implementation.
        /// </summary>
        /// <param name="implementation">The connector implementation.</param>
        public static IList<IConnectorCapabilityReference> ExtractCapabilitiesFromImplementation(IConnectorCapability implementation)
        {
            var result = new List<IConnectorCapabilityReference>();
            foreach(Type capabilityClass in implementation.GetType().GetInterfaces())
            {
                // The general IConnectorCapability and IEntityMutationCapability are skipped; only
                // interfaces deriving from IConnectorCapability become references.
                if(capabilityClass != typeof(IConnectorCapability) && capabilityClass != typeof(IEntityMutationCapability) && typeof(IConnectorCapability).IsAssignableFrom(capabilityClass))
                {
                    var capabilityRef = new ConnectorCapabilityReference(capabilityClass, implementation);
                    // When two interfaces give the same name, the one met first in GetInterfaces
                    // order is kept and later ones are discarded.
                    if(!result.Exists(c => c.Name.Equals(capabilityRef.Name)))
                    {
                        result.Add(capabilityRef);
                    }
                }
            }
            return result;
        }
    }
}
