using Tridion.ConnectorFramework.Connector.SDK.Properties;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Exception;
using Tridion.ConnectorFramework.Contracts.Schema;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Schema
{
	/// <summary>
	/// Contains a definition of an object.  Defines the name, description, and fields of an object.  This is used when defining
	/// nested values fields in an Entity.   For example, if an entity has a "Product" with nested entities "Price", 
	/// you would define this constraint in the  "Product" field definiton on the Entity.
	/// </summary>
	public class NestedSchema : Schema, INestedSchema
	{
		/// <summary>
		/// The constructor for the value object.  
		/// </summary>
		public NestedSchema()
			: base()
		{
		}

		/// <summary>
		/// The constructor for the value object.
		/// </summary>
		/// <param name="name">The name of the nested schema.</param>
		/// <param name="description">The description of the nested schema.</param>
		public NestedSchema(string name, string description)
			: base(name, description)
		{
		}
	}
}
