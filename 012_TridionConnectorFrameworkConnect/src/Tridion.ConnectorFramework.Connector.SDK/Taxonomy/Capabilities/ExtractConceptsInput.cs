using Tridion.ConnectorFramework.Contracts.Taxonomy.Capabilities;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Taxonomy.Capabilities
{
	/// <summary>
	/// A value object that represents a single named parameter as input for a concept extraction request.
	/// </summary>
	public class ExtractConceptsInput : IExtractConceptsInput
	{
		///<inheritdoc/>
		public string Name
		{
			get;
			set;
		}

		///<inheritdoc/>
		public string Value
		{
			get;
			set;
		}

		///<inheritdoc/>
		public bool IsXhtml
		{
			// Name and Value stay null and IsXhtml false until set.
			get;
			set;
		}
	}
}
