using System.Collections.Generic;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts.Capabilities;

namespace Tridion.ConnectorFramework.Contracts.Taxonomy.Capabilities
{
    /// <summary>
    /// Defines an API to extract concepts from free text. Can be used to automatically tag content.
    /// </summary>
    public interface IExtractConceptsCapability : IConnectorCapability
    {
        /// <summary>
        /// Returns a score for concepts found in text.
        /// </summary>
        /// <param name="sources">Text to scan for concepts</param>
        /// <param name="sourceLanguage">Language of the supplied text</param>
        /// <param name="localeId">Locale to use for labels, etc.</param>
        /// <param name="options">Options to influence what concepts are returned, etc.</param>
        /// <param name="context">The call context.</param>
        /// <returns>Concepts extracted from the text.</returns>
        Task<IList<IExtractedConcept>> ExtractConcepts(IEnumerable<IExtractConceptsInput> sources,
            string sourceLanguage, string localeId, IExtractConceptsOptions options,
            IConnectorContext context = null);
    }
}
