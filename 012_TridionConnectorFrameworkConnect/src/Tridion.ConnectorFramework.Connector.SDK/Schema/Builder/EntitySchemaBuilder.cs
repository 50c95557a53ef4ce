/*
 * Builds entity schemas in one of two ways: from an explicit name, description, qualifiers and
 * container flag, or by reading an entity class. The class path starts from an empty EntitySchema
 * and fills it during construction, then derives the qualifier list and container flag from the
 * class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.ConnectorFramework.Contracts.Schema;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Builder
{
    internal class EntitySchemaBuilder : SchemaBuilder<IEntitySchema>
    {
        internal EntitySchemaBuilder(string schemaName, string schemaDescription = null, IList<string> contractQualifiers = null, bool isContainer = false, IConnectorLogger logger = null)
            : base(new EntitySchema(schemaName, schemaDescription, contractQualifiers, isContainer), logger)
        {
        }

        internal EntitySchemaBuilder(Type entityClass, IConnectorLogger logger = null)
            : base(new EntitySchema(), logger)
        {
            ExtractInfoFromClass(entityClass);
        }

        protected override void ExtractInfoFromClass(Type clazz)
        {
            // The type check runs before any extraction, so a class that does not implement
            // IEntity fails with ArgumentException and no schema data is read.
            if (!typeof(IEntity).IsAssignableFrom(clazz))
            {
                throw new ArgumentException(string.Format(Resources.CannotCreateEntitySchemaForNonEntityType, clazz.FullName));
            }

            base.ExtractInfoFromClass(clazz);

            // Qualifiers are derived from the fields just filled by the base extraction, so this
            // step must stay after it. For example, fields carrying qualifiers A, A, null and B
            // yield the list [A, B].
            var entitySchema = (_schema as EntitySchema);
            entitySchema.ContractQualifiers = entitySchema.Fields
                                                        .Where(f => f.ContractQualifier != null)
                                                        .Select(f => f.ContractQualifier)
                                                        .Distinct().ToList();
            entitySchema.IsContainer = typeof(IContainerEntity).IsAssignableFrom(clazz);
        }
    }
}
