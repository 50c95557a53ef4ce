using Tridion.ConnectorFramework.Contracts.Structure;

namespace Tridion.ConnectorFramework.Connector.SDK.Structure
{
	/// <summary>
	/// A value object that represents options available for retrieving a structure hierarchy.
	/// </summary>
    public class GetStructureOptions : IGetStructureOptions
	{
		///<inheritdoc/>
		public StructureInclude IncludeParents
		{
			get;
			set;
		}

		///<inheritdoc/>
		public StructureInclude IncludeChildren
		{
			get;
			set;
		}

		///<inheritdoc/>
		public StructureInclude IncludeRelated
		{
			get;
			set;
		}

		///<inheritdoc/>
		public uint MaxNodes
		{
			// MaxNodes is unsigned, so it cannot be negative, and it stays 0 unless set. The
			// include options default to StructureInclude's zero value.
			get;
			set;
		}
	}
}
