using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Connector.SDK.Connector;
using Tridion.ConnectorFramework.Connector.SDK.Utils;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.Remoting.Contracts;
using ConnectorLogger = Tridion.ConnectorFramework.Connector.SDK.Connector.ConnectorLogger;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// The base class from which to inherit your connector implementation.
    /// </summary>
    public abstract class ConnectorBase : IConnector
    {
        /// <summary>
        /// Only Initialize assigns this. GetConnectorManagerCapability iterates it, so that method
        /// must not run before Initialize.
        /// </summary>
        private IList<IConnectorManagerCapability> _connectorManagerCapabilities;
        /// <summary>
        /// Entries are kept in the order of the Define calls. GetCapability returns the first
        /// matching entry, so that order decides which entry wins when two share a type.
        /// </summary>
        private readonly IList<IConnectorCapabilityMetadata> _capabilityMetadata = new List<IConnectorCapabilityMetadata>();

        /// <summary>
        /// Gets the connector's name.
        /// </summary>
        public abstract string Name { get;}

        /// <summary>
        /// Starts connectivity with starting of the connector.
        /// </summary>
        public abstract Task Start();

        /// <summary>
        /// Stops the connector.
        /// </summary>
        public abstract Task Stop();

        /// <summary>
        /// Gets the connector configuration's type.
        /// </summary>
        protected abstract Type ConnectorConfigurationType { get; }

        /// <summary>
        /// Gets the root container of the external system.
        /// </summary>
        /// <param name="localeId">Identifies the channel that is requesting the root.</param>
        public abstract Task<IContainerEntity> GetRoot(string localeId = null);

        /// <summary>
        /// Performs connector initialization logic.
        /// </summary>
        protected virtual Task OnInitialize()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Retrieves a connector logger to support logging.
        /// </summary>
        protected IConnectorLogger Logger { get; private set; }

        /// <summary>
        /// Returns a connector capability with a given name.
        /// </summary>
        /// <param name="name">Name of capability.</param>
        /// <param name="capabilityMetadata">Capability metadata.</param>
        protected IConnectorCapability GetCapabilityByName(string name, IConnectorCapabilityMetadata capabilityMetadata)
        {
            // Names are compared ordinally and case-sensitively. The first match wins, and the
            // result is null when no capability has that name.
            return capabilityMetadata.Capabilities.Where(c => c.Name.Equals(name)).Select(c => c.Capability).FirstOrDefault();
        }

        /// <inheritdoc />
        public Task Initialize(string namespaceId, IConnectorConfiguration configuration, IConnectorLogger logger, IList<IConnectorManagerCapability> connectorManagerCapabilities)
        {
            // NamespaceId and Logger are set before OnInitialize runs. Define calls made from
            // OnInitialize capture both values, so they must not be made before Initialize.
            NamespaceId = namespaceId;
            Logger = new ConnectorLogger(logger);
            // A null configuration leaves Configuration and UseFeature unchanged.
            if(configuration != null)
            {
                // The configuration is narrowed to ConnectorConfigurationType, so a subclass can
                // cast Configuration to its own configuration type.
                Configuration = (IConnectorConfiguration)ValueObjectUtils.Narrow(configuration, ConnectorConfigurationType);
                // UseFeature stays null when narrowing to IUseFeatureConfiguration yields null.
                UseFeature = ((INarrowableValueObject)Configuration).Narrow<IUseFeatureConfiguration>()?.UseFeature;
            }
            _connectorManagerCapabilities = connectorManagerCapabilities;

            // The subclass hook runs last, so all state above is already in place when it runs.
            return OnInitialize();
        }

        /// <inheritdoc />
        public string NamespaceId { get; private set; }

        /// <inheritdoc />
        public virtual Task<IConnectorCapability> GetCapability(string name, string entityType = null, IEntityIdentity entityIdentity = null, IConnectorContext context = null)
        {
            // With an entityType, the search stops at the first entity metadata whose Type matches
            // case-insensitively. Without one, it stops at the first connector-wide metadata. The
            // named capability is looked up only in that entry, so the result is null when that
            // entry lacks it, even if a later entry has it.
            IConnectorCapability connectorCapability = null;
            foreach (IConnectorCapabilityMetadata capabilityMetadata in CapabilityMetadata)
            {
                if (entityType != null && capabilityMetadata is IEntityCapabilityMetadata entityCapabilityMetadata && entityCapabilityMetadata.Type.Equals(entityType, StringComparison.OrdinalIgnoreCase))
                {
                    connectorCapability = GetCapabilityByName(name, capabilityMetadata);
                    break;
                }
                if (entityType == null && !(capabilityMetadata is IEntityCapabilityMetadata))
                {
                    connectorCapability = GetCapabilityByName(name, capabilityMetadata);
                    break;
                }
            }
            return Task.FromResult(connectorCapability);
        }

        /// <summary>
        /// Get the <see cref="IConnectorCapability"/> implementation for the given capability type and context, as configured in the <see cref="IConnectorManagerCapability"/>.
        /// </summary>
        /// <returns>The capability.</returns>
        protected T GetConnectorManagerCapability<T>() where T : IConnectorManagerCapability
        {
            // This returns the first registered instance assignable to T, or null when there is
            // none.
            foreach(IConnectorManagerCapability capability in _connectorManagerCapabilities)
            {
                if(capability is T)
                {
                    return (T)capability;
                }
            }
            return default;
        }

        /// <summary>
        /// Gets the list of capabilities that the connector supports.
        /// </summary>
        public IEnumerable<IConnectorCapabilityMetadata> CapabilityMetadata => _capabilityMetadata;

        /// <summary>
        /// Gets the connector-specific configuration, which contains user-defined values that are defined in the CM UI and represent all of the properties in a connector's namespace, to allow them to customize their connector.
        /// </summary>
        protected IConnectorConfiguration Configuration { get; private set; }

        /// <summary>
        /// Gets the setting for the "Use Feature" option in the namespace configuration. Admins can choose to either use connector caching, indexing or neither. 
        /// </summary>
        protected string UseFeature { get; private set; }

        /// <summary>
        /// Defines the metadata for an entity capability.
        /// </summary>
        /// <param name="type">The type of entity.</param>
        /// <param name="entityClass">The class of entity.</param>
        /// <param name="capabilities">The capabilities of the entity.</param>
        protected void DefineEntityCapabilityMetadata(string type, Type entityClass, params IConnectorCapability[] capabilities)
        {
            // The entity schema is built from entityClass right here. NamespaceId and Logger are
            // read at call time.
            _capabilityMetadata.Add(new EntityCapabilityMetadata(NamespaceId, type, entityClass, Logger, capabilities));
        }

        /// <summary>
        /// Defines the metadata for an entity capability.
        /// </summary>
        /// <param name="type">The type of entity.</param>
        /// <param name="entitySchema">The schema of the entity.</param>
        /// <param name="capabilities">The capabilities of the entity.</param>
        protected void DefineEntityCapabilityMetadata(string type, IEntitySchema entitySchema, params IConnectorCapability[] capabilities)
        {
            _capabilityMetadata.Add(new EntityCapabilityMetadata(NamespaceId, type, entitySchema, capabilities));
        }

        /// <summary>
        /// Defines the metadata for a connector capability.
        /// </summary>
        /// <param name="capabilities">The capabilities of the connector.</param>
        protected void DefineConnectorWideCapabilityMetadata(params IConnectorCapability[] capabilities)
        {
            _capabilityMetadata.Add(new ConnectorCapabilityMetadata(NamespaceId, capabilities));
        }

        /// <summary>
        /// Clears the capability metadata, which represents a list of entity capabilities.
        /// </summary>
        protected void ClearCapabilityMetadata()
        {
            _capabilityMetadata.Clear();
        }

        /// <summary>
        /// Gets the local file path of the package containing this connector.
        /// </summary>
        protected string GetPackagePath()
        {
            // GetType() is the concrete subclass, so this is the directory of the connector's own
            // assembly, not the SDK's.
            return Path.GetDirectoryName(GetType().Assembly.Location);
        }

    }
}
