using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Data.Entity;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
	/// <summary>
	/// A Connector Framework value object to wrap any nested object.
	/// </summary>
	public class NestedObject : DynamicValueObjectBase
	{
	}
}
