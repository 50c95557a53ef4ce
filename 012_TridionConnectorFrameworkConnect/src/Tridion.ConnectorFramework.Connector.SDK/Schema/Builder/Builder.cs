/*
 * Static entry points that create the schema builders and the entity validator, so callers never
 * construct the internal builder or pipeline classes directly. The string overloads start a schema
 * from explicit values. The Type overloads hand the class to a builder that reads schema details
 * from it during construction.
 */
using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK.Schema.Validation;
using Tridion.ConnectorFramework.Contracts.Logging;
using Tridion.ConnectorFramework.Contracts.Schema;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Builder
{
    public static class Builder
    {
        public static ISchemaBuilder<IEntitySchema> NewEntitySchema(string name, string description = null, IList<string> contractQualifiers = null, bool isContainer = false, IConnectorLogger logger = null)
        {
            return new EntitySchemaBuilder(name, description, contractQualifiers, isContainer, logger);
        }
        public static ISchemaBuilder<IEntitySchema> NewEntitySchema(Type entityType, IConnectorLogger logger = null)
        {
            return new EntitySchemaBuilder(entityType, logger);
        }
        public static ISchemaBuilder<INestedSchema> NewNestedSchema(string name, string description = null, IConnectorLogger logger = null)
        {
            return new NestedSchemaBuilder(name, description, logger);
        }
        /// <summary>
        /// Unlike the other factory methods, this logger parameter has no default, so callers must
        /// pass one explicitly, even if it is null.
        /// </summary>
        public static ISchemaBuilder<INestedSchema> NewNestedSchema(Type nestedType, IConnectorLogger logger)
        {
            return new NestedSchemaBuilder(nestedType, logger);
        }
        public static IEntityValidator NewEntityValidator(IEntitySchema entitySchema)
        {
            return new ValidatorPipeline(entitySchema);
        }
    }
}
