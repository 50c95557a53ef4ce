using System.Xml.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
    /// <summary>
    /// Represents Contact Filter associated to the segment.
    /// </summary>
    public class ContactFilter
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The id.</value>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the contact enabled.
        /// </summary>
        /// <value>The contact enabled state.</value>
        public ContactEnabled ContactEnabled { get; set; }

        /// <summary>
        /// Gets or sets the included filter.
        /// </summary>
        /// <value>The filter.</value>
        public TcmUri IncludedFilter { get; set; }

        /// <summary>
        /// Gets or sets the Outbound email filter.
        /// </summary>
        /// <value>The outbound email filter.</value>
        public OutboundEmailFilter OutboundEmailFilter { get; set; }

        /// <summary>
        /// Gets or sets the Keyword filters.
        /// </summary>
        /// <value>The keyword filters.</value>
        public KeywordFilters KeywordFilters { get; set; }

        /// <summary>
        /// Gets or sets the Extended Detail filters.
        /// </summary>
        /// <value>The extended detail filters.</value>
        public ExtendedDetailFilters ExtendedDetailFilters { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ContactFilter"/> class.
        /// </summary>
        public ContactFilter()
        {
            // Both collections are non-null from construction on. CloneFilter relies on this and
            // calls them without a null check, while OutboundEmailFilter may be null.
            KeywordFilters = new KeywordFilters();
            ExtendedDetailFilters = new ExtendedDetailFilters();
        }

        /// <summary>
        /// Clone filter
        /// </summary>
        public ContactFilter CloneFilter()
        {
            // The collections and the outbound filter are cloned. IncludedFilter is the same
            // TcmUri reference, so mutating it affects both filters.
            return new ContactFilter
                       {
                           Id = Id,
                           ContactEnabled = ContactEnabled,
                           IncludedFilter = IncludedFilter,
                           OutboundEmailFilter = OutboundEmailFilter?.CloneFilter(),
                           KeywordFilters = KeywordFilters.CloneFilters(),
                           ExtendedDetailFilters = ExtendedDetailFilters.CloneFilters()
                       };
        }
    }
}
