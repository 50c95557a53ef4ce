using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Schema
{
    /// <summary>
    /// Describes a field within an Entity.
    /// </summary>
    public interface ISchemaFieldDefinition: IValueObject
    {
        /// <summary>
        /// Name of the field.
        /// </summary>
        string Name { get; }
        /// <summary>
        /// Description of the field.
        /// </summary>
        string Description { get; }
        /// <inheritdoc cref="FieldType"/>
        FieldType Type { get; }
        /// <inheritdoc cref="INestedSchema"/>
        INestedSchema NestedSchema { get; }
        /// <summary>
        /// True if the field holds several values rather than one.
        /// </summary>
        bool List {  get;  }
        /// <summary>
        /// Whether or not the field is required.
        /// </summary>
        bool Required { get;  }
        /// <summary>
        /// Whether or not the field is read only.
        /// </summary>
        bool Readonly { get; }
        /// <summary>
        /// Nonstandard field.
        /// </summary>
        bool Custom { get; }
        /// <summary>
        /// A contract qualifier for the field, ControlMeta is only valid value. 
        /// </summary>
        string ContractQualifier { get; }
        /// <summary>
        /// Constraints restrict what values can be put into fields.
        /// </summary>
        IList<IFieldConstraint> FieldConstraints {  get;  }
    }

    /// <summary>
    /// The kind of value a field holds. Number, Nested and NESTED are aliases, so a switch cannot
    /// list an alias and its original together.
    /// </summary>
    public enum FieldType
    {
        Boolean,
        Integer,
        Float,
        Decimal,
        String,
        Date,
        DateTimeOffset,
        BinaryReference,
        EntityReference,
        /// <summary>
        /// The layout of this kind of field comes from the field's NestedSchema.
        /// </summary>
        NestedSchema,
        Money,
        Number = Integer,
        Nested = NestedSchema,
        NESTED = NestedSchema,
    }

    /// <summary>
    /// The control style requested through IListConstraint.Type.
    /// </summary>
    public enum ListType
    {
        /// <summary>
        /// No list control is requested.
        /// </summary>
        None,
        Select,
        Radio,
        Checkbox
    }
}
