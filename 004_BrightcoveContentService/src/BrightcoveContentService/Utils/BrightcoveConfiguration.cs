/*
 * Extends the shared configuration with account settings; the content service reads PageSize as
 * the limit in its list URLs.
 */
using Garletor.Connectors.Common.Contract.Configuration;

namespace Garletor.Connectors.BrightcoveContentService.Utils
{
    public class BrightcoveConfiguration : ConfigurationItem
    {
        public string AccountId { get; set; }

        public string GlobalPlayerId { get; set; }

        public int PageSize { get; set; }
    }
}
