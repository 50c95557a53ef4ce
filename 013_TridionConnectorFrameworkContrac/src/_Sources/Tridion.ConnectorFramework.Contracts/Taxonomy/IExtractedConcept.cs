using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Taxonomy.Capabilities
{
    /// <summary>
    /// Model of an extracted concept from a text.
    /// </summary>
    public interface IExtractedConcept : IValueObject
    {
        /// <inheritdoc cref="IConcept"/>
        IConcept Concept { get; }
        /// <summary>
        /// A relative score used to compare the concepts detected in a piece of text. The scale is not defined but higher values indicate higher relevance. The limit for rankings is not specified.
        /// </summary>
        float Score { get; }
        /// <summary>
        /// Number of times that items descending from this concept were found in the text. The frequency of children is not added to the frequency of the parent.
        /// </summary>
        int Frequency { get; }
    }
}
