using System.Collections.Generic;
using System.Linq;
using Tridion.ConnectorFramework.Contracts.Schema;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema
{
	/// <summary>
	/// Contains a definition of an entity.  Defines the name, description, fields and schema qualifier of an entity.
	/// </summary>
	public class EntitySchema : Schema, IEntitySchema
	{
		/// <summary>
		/// The constructor for the value object.
		/// </summary>
		public EntitySchema()
		{
		}

		/// <summary>
		/// The constructor for the value object.
		/// </summary>
		/// <param name="name">The name of the entity schema.</param>
		/// <param name="description">The description of the entity schema.</param>
		/// <param name="contractQualifiers">The list of qualifiers this entity conforms to.</param>
		/// <param name="isContainer">If this entity represents a container.</param>
		public EntitySchema(string name, string description, IList<string> contractQualifiers, bool isContainer)
			: base(name, description)
		{
			// A null qualifier list becomes an empty list, so this constructor never leaves
			// ContractQualifiers null. The parameterless constructor does leave it null.
			ContractQualifiers = contractQualifiers ?? Enumerable.Empty<string>().ToList();
			IsContainer = isContainer;
		}

		/// <summary>
		/// Gets the list of qualifiers this entity conforms to.
		/// </summary>
		public IList<string> ContractQualifiers { get; internal set; }

		/// <summary>
		/// Gets an indication of whether this entity is a container.
		/// </summary>
		public bool IsContainer { get; internal set; }
	}
}
