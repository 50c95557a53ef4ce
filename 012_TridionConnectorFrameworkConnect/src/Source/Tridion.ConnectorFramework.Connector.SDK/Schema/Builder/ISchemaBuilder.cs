/*
 * Fluent contract for assembling a schema. Each add method returns the builder for chaining, and
 * Build returns the schema. Nested fields take an INestedSchema instead of a FieldType.
 */
using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema.Builder
{
    public interface ISchemaBuilder<T> where T: ISchema
    {
        /// <summary>
        /// custom defaults to true, and contractQualifier and fieldConstraints default to null.
        /// </summary>
        ISchemaBuilder<T> AddFieldDefinition(string name, FieldType type, string description = null, bool required = false,
            bool @readonly = false, bool list = false, bool custom = true, string contractQualifier = null, IList<IFieldConstraint> fieldConstraints = null);

        ISchemaBuilder<T> AddNestedFieldDefinition(string name, INestedSchema nestedSchema, string description = null,
            bool required = false, bool @readonly = false, bool list = false, bool custom = true, IList<IFieldConstraint> fieldConstraints = null);

        T Build();
    }
}
