using System.Collections.Generic;
using System.Linq;
using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema
{
	/// <summary>
	/// Abstract class to represents the shared contract of <see cref="EntitySchema"/> and <see cref="NestedSchema"/>.
	/// </summary>
	public abstract class Schema : ISchema
	{

		/// <summary>
		/// Stays private so that fields change only through SetFields and AddFieldDefinition.
		/// </summary>
		private readonly IList<SchemaFieldDefinition> _schemaFieldDefinitions = new List<SchemaFieldDefinition>();

		/// <summary>
		/// Overloaded constructor used by value object.
		/// </summary>
		protected Schema()
		{
		}

		/// <summary>
		/// The constructor for the value object.
		/// </summary>
		/// <param name="name">The name of the schema.</param>
		/// <param name="description">The description of the schema.</param>
		protected Schema(string name, string description)
		{
			Name = name;
			Description = description;
		}

		/// <summary>
		/// A Name for the schema.
		/// </summary>
		public string Name { get; internal set; }

		/// <summary>
		/// A text description of the schema and its fields.
		/// </summary>
		public string Description { get; internal set; }

		/// <summary>
		/// <see cref="IEntity"/> Definitions included in this <see cref="Schema" />.
		/// </summary>
		public IEnumerable<ISchemaFieldDefinition> Fields
		{
			// Returns a read-only copy. Later additions do not show in a list already fetched, and
			// callers cannot change the schema through it.
			get { return _schemaFieldDefinitions.ToList().AsReadOnly(); }
		}

		/// <summary>
		/// Replaces the field definitions of the schema.
		/// </summary>
		internal void SetFields(IEnumerable<ISchemaFieldDefinition> schemaFieldDefinitions)
		{
			// Null or empty input throws before Clear, so the existing fields survive a rejected
			// call.
			if (schemaFieldDefinitions == null || !schemaFieldDefinitions.Any())
			{
				throw new ValidationException(Resources.FieldDefinitionsAreRequired);
			}
			_schemaFieldDefinitions.Clear();
			foreach (ISchemaFieldDefinition fieldDefinition in schemaFieldDefinitions)
			{
				// A definition of any other ISchemaFieldDefinition type becomes null here and
				// AddFieldDefinition throws. Fields added before it remain after the clear.
				SchemaFieldDefinition schemaFieldDefinition = fieldDefinition as SchemaFieldDefinition;
				AddFieldDefinition(schemaFieldDefinition);
			}
		}

		/// <summary>
		/// Adds a field definition to the schema.
		/// </summary>
		internal Schema AddFieldDefinition(SchemaFieldDefinition schemaFieldDefinition)
		{
			if (schemaFieldDefinition == null)
			{
				throw new ValidationException(Resources.FieldDefinitionsAreRequired);
			}

			// Duplicate names are not rejected. Returns this so calls can be chained.
			_schemaFieldDefinitions.Add(schemaFieldDefinition);
			return this;
		}
	}
}
