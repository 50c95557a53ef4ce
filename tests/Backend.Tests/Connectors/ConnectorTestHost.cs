using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using ConnectorHost;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Backend.Tests.Connectors
{
    /// <summary>
    /// Starts a connector the way the Connector Framework host does (create, Initialize with namespace, configuration,
    /// logger and the host's capabilities, Start) and hands out its capabilities by name, as the host asks for them.
    /// </summary>
    public sealed class ConnectorTestHost : IDisposable
    {
        /// <summary>
        /// Every connector started here and every identity built by Identity get this namespace id.
        /// </summary>
        public const string NamespaceId = "test";

        private ConnectorTestHost(IConnector connector)
        {
            Connector = connector;
        }

        public IConnector Connector { get; }

        public static async Task<ConnectorTestHost> StartAsync<TConnector>(IDictionary<string, object> configuration,
            params IConnectorManagerCapability[] hostCapabilities) where TConnector : IConnector
        {
            // Debug logging goes to a StringWriter that nobody reads, so log output is kept off
            // the test console.
            var connector = await Host.StartAsync(typeof(TConnector), NamespaceId, configuration, new HostLogger(ConnectorLogLevel.Debug, new StringWriter()), hostCapabilities);
            return new ConnectorTestHost(connector);
        }

        /// <summary>The capability T, connector-wide (entityType null) or of an entity type; fails when the connector has none.</summary>
        public async Task<T> Capability<T>(string entityType = null) where T : class, IConnectorCapability
        {
            // Throwing here turns a missing capability into a failure that names both types. Tests
            // that expect null call Connector.GetCapability directly.
            return await Connector.GetCapability<T>(entityType) ?? throw new InvalidOperationException(typeof(T).Name + " not registered for " + (entityType ?? "the connector"));
        }

        public static IEntityIdentity Identity(string type, string id, StructureType structureType = StructureType.Folder)
        {
            return new EntityIdentity(type, NamespaceId, id, null, structureType);
        }

        public void Dispose()
        {
            // Dispose cannot be async, so Stop is waited on synchronously.
            Connector.Stop().GetAwaiter().GetResult();
        }
    }
}
