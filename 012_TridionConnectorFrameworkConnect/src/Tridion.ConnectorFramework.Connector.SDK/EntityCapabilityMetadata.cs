/*
 * Extends connector capability metadata with the entity type it applies to and that type's schema,
 * given either directly or built from an entity class.
 */
using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Builder;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.ConnectorFramework.Contracts.Schema;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// Defines the metadata for an entity capability.
    /// </summary>
    public class EntityCapabilityMetadata : ConnectorCapabilityMetadata, IEntityCapabilityMetadata
    {
        /// <summary>
        /// The base constructor runs first, so capability references are extracted before the
        /// entityClass null check; the schema is then built from the class by the schema builder,
        /// which receives the logger.
        /// </summary>
        public EntityCapabilityMetadata(string namespaceId, string type, Type entityClass, IConnectorLogger logger, IList<IConnectorCapability> capabilities) : base(namespaceId, capabilities)
        {
            // The type is stored lower-cased with the current culture, so "Folder" and "folder"
            // are stored identically.
            Type = type.ToLower();
            if(entityClass == null)
            {
                throw new ArgumentNullException(nameof(entityClass));
            }
            EntitySchema = Builder.NewEntitySchema(entityClass, logger).Build();
        }

        public EntityCapabilityMetadata(string namespaceId, string type, IEntitySchema entitySchema, IList<IConnectorCapability> capabilities) : base(namespaceId, capabilities)
        {
            Type = type.ToLower();
            EntitySchema = entitySchema;
        }

        public string Type { get; }

        public IEntitySchema EntitySchema { get; }
    }
}
