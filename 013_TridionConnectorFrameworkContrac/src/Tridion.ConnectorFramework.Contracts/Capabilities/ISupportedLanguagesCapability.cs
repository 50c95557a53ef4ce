using System.Collections.Generic;
using System.Threading.Tasks;

namespace Tridion.ConnectorFramework.Contracts.Capabilities
{
    /// <summary>
    /// Defines an API to retrieve information about supported languages.
    /// </summary>
    public interface ISupportedLanguagesCapability : IConnectorCapability
    {
        /// <summary>
        /// Retrieves the supported language codes (as defined by ISO 639-1).
        /// </summary>
        /// <param name="context">Call context.</param>
        /// <returns>Supported locales sorted in descending order. The first one in the collection is the default locale.</returns>
        Task<IEnumerable<string>> GetSupportedLanguages(IConnectorContext context = null);
        /// <summary>
        /// Gives the default language code. The summary above calls the first supported locale the
        /// default, so both methods should return the same value.
        /// </summary>
        Task<string> GetDefaultLanguage(IConnectorContext context = null);
    }
}
