using Tridion.Remoting.Contracts;

namespace Tridion.ConnectorFramework.Contracts.Taxonomy.Capabilities
{
    /// <summary>
    /// Limits the concepts that will be returned from ExtractConcepts while not precluding an implementation that wants
    /// to persist detected concepts or other analysis of the source text and reference that detection in a later uses (such as generating a tag cloud or doing an analysis of the source text). These are implementation specific  extracts which are intended to be returned to the user.
    /// </summary>
    public interface IExtractConceptsOptions : IValueObject
    {
        /// <summary>
        /// Minimum concept relevance score. Concepts that are not deemed relevant to the source text should have a low score and can be filtered by this option. This value should not be interpreted by the user so does not have a scale except that 0 has no meaning and there is no defined maximum.
        /// </summary>
        float? MinimumScore { get; set; }
    }
}
