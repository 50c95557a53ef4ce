using Tridion.ConnectorFramework.Contracts.Taxonomy.Capabilities;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Taxonomy.Capabilities
{
	/// <summary>
	/// A value object that represents options available for a taxonomy providers concept extraction service.
	/// </summary>
	public class ExtractConceptsOptions : IExtractConceptsOptions
	{
		///<inheritdoc/>
		public float? MinimumScore
		{
			// Nullable, so an unset minimum score can be told apart from 0.
			get;
			set;
		}
	}
}
