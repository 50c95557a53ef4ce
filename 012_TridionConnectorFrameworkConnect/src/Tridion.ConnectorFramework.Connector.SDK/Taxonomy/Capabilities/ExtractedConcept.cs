using Tridion.ConnectorFramework.Contracts.Taxonomy;
using Tridion.ConnectorFramework.Contracts.Taxonomy.Capabilities;
using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK.Taxonomy.Capabilities
{
    /// <summary>
    /// A value object that represents the result of a concept extraction.
    /// </summary>
    public class ExtractedConcept : IExtractedConcept
	{
		///<inheritdoc/>
		public IConcept Concept
		{
			// Concept stays null, and Score and Frequency stay 0, until set. Nothing checks their
			// ranges.
			get;
			set;
		}

		///<inheritdoc/>
		public float Score
		{
			get;
			set;
		}

		///<inheritdoc/>
		public int Frequency
		{
			get;
			set;
		}
	}
}
