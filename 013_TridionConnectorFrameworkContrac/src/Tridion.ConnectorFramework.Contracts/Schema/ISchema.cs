using System.Collections.Generic;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema
{
    /// <summary>
    /// Describes the structure of an entity.
    /// </summary>
    public interface ISchema : IValueObject
    {
        /// <summary>
        /// Name of the entity
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Description of the entity.
        /// </summary>
        string Description { get; }
        /// <inheritdoc cref="ISchemaFieldDefinition"/>
        IEnumerable<ISchemaFieldDefinition> Fields { get; }
    }
}
