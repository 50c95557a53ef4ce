/*
 * Builds nested schemas from a name and description or by reading a class; unlike the entity
 * builder, the class path applies no interface check before extraction.
 */
using System;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.ConnectorFramework.Contracts.Schema;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Builder
{
    internal class NestedSchemaBuilder : SchemaBuilder<INestedSchema>
    {
        internal NestedSchemaBuilder(string schemaName, string schemaDescription = null, IConnectorLogger logger = null)
            : base(new NestedSchema(schemaName, schemaDescription), logger)
        {
        }

        internal NestedSchemaBuilder(Type nestedClass, IConnectorLogger logger)
            : base(new NestedSchema(), logger)
        {
            ExtractInfoFromClass(nestedClass);
        }
    }
}
