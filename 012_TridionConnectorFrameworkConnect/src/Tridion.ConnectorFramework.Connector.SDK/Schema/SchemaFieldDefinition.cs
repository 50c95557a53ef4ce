using System;
using System.Collections.Generic;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.ConnectorFramework.Contracts.Schema.Constraint;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema
{
	/// <summary>
	/// <para>Contains information about a field included in a Schema.  Must have a name and field Type.
	/// FieldTypes Object and Group are not allowed.  These should use the <see cref="NestedSchema"/>.</para>
	/// <para>Used to define an avaliable field required, readonly, and allowable or custom field on an Entity.  <see cref="ISchemaFieldDefinition"/>
	/// returns an array of <see cref="SchemaFieldDefinition"/> for a schema. For a nested schema, use <see cref="NestedSchema"/>.</para>
	/// </summary>
	public class SchemaFieldDefinition : ISchemaFieldDefinition
	{
		/// <summary>
		/// The constructor for the value object.
		/// </summary>
		/// <param name="name">Name is the field name to be presented within the connector implementation, as well as the schema definition.</param>
		/// <param name="fieldType">Type of the field.</param>
		/// <param name="description">A description of the field.</param>
		/// <param name="required">Is this field required?</param>
		/// <param name="readonly">Is this field read-only?</param>
		/// <param name="list">Is this field a list of items of the Type defined by Type?</param>
		/// <param name="nestedSchema">A schema used when the Type is Group or Object.</param>
		/// <param name="custom">Is this field part of the Default Schema, or porvided by the Connector?</param>
		/// <param name="contractQualifier">The identifier of the entity contract the field belongs to. This value can be null if the field is defined in the default entity schema</param>
		/// <param name="fieldConstraints">A collection of <see cref="IFieldConstraint"/>s included in this field.</param>
		public SchemaFieldDefinition(string name,
								FieldType fieldType,
								string description = null,
								bool required = false,
								bool @readonly = false,
								bool list = false,
								INestedSchema nestedSchema = null,
								bool custom = true,
								string contractQualifier = null,
								IList<IFieldConstraint> fieldConstraints = null)
		{
			// Nothing is checked, so a null name or constraint list is stored as given. The
			// constraint list is kept by reference, not copied. custom defaults to true, so
			// default-schema fields must pass false.
			Name = name;
			Type = fieldType;
			Description = description;
			Required = required;
			Readonly = @readonly;
			List = list;
			NestedSchema = nestedSchema;
			Custom = custom;
			ContractQualifier = contractQualifier;
			// FieldConstraints and NestedSchema may be null. The validators test both for null
			// before using them.
			FieldConstraints = fieldConstraints;
		}

		///<inheritdoc/>
		public string Name
		{
			get;
		}

		///<inheritdoc/>
		public string Description
		{
			get;
		}

		///<inheritdoc/>
		public FieldType Type
		{
			get;
		}

		///<inheritdoc/>
		public bool List
		{
			get;
		}

		///<inheritdoc/>
		public bool Required
		{
			get;
		}

		///<inheritdoc/>
		public bool Readonly
		{
			get;
		}

		///<inheritdoc/>
		public bool Custom
		{
			get;
		}

		///<inheritdoc/>
		public string ContractQualifier
		{
			get;
		}

		///<inheritdoc/>
		public INestedSchema NestedSchema
		{
			get;
		}

		///<inheritdoc/>
		public IList<IFieldConstraint> FieldConstraints
		{
			get;
		}
	}
}
