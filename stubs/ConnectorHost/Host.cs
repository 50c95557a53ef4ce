// Stands in for the Connector Framework host's connector start: creates the connector named in a configuration,
// initialises it with its namespace, configuration, logger and the host's own capabilities, starts it, and looks
// up its capabilities by name the way the host does (the interface name without "I" and "Capability").
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace ConnectorHost
{
    public static class Host
    {
        /// <summary>Finds a connector class by its full or short name in the loaded assemblies (Backend first).</summary>
        public static Type FindConnectorType(string name)
        {
            var assemblies = new[] { typeof(IConnector).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Distinct();
            return assemblies.SelectMany(a => a.GetTypes())
                .FirstOrDefault(t => typeof(IConnector).IsAssignableFrom(t) && !t.IsAbstract && (t.FullName == name || t.Name == name))
                ?? throw new ArgumentException("No connector class named " + name);
        }

        public static async Task<IConnector> StartAsync(Type connectorType, string namespaceId, IDictionary<string, object> configuration,
            IConnectorLogger logger = null, params IConnectorManagerCapability[] hostCapabilities)
        {
            var connector = (IConnector)Activator.CreateInstance(connectorType);
            var capabilities = hostCapabilities.Length > 0 ? hostCapabilities.ToList() : new List<IConnectorManagerCapability> { new ThumbnailCapability() };
            await connector.Initialize(namespaceId, HostValueObject.Create<IConnectorConfiguration>(configuration), logger ?? new HostLogger(), capabilities).ConfigureAwait(false);
            await connector.Start().ConfigureAwait(false);
            return connector;
        }

        public static string CapabilityName(Type capabilityInterface)
        {
            var name = capabilityInterface.Name.Replace("Capability", "");
            return name.StartsWith("I") ? name.Substring(1) : name;
        }

        /// <summary>The connector's capability T, connector-wide (entityType null) or for an entity type; null when it has none.</summary>
        public static async Task<T> GetCapability<T>(this IConnector connector, string entityType = null) where T : class, IConnectorCapability
        {
            return await connector.GetCapability(CapabilityName(typeof(T)), entityType).ConfigureAwait(false) as T;
        }
    }
}
