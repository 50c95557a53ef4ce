using Tridion.OutboundEmail.ContentDelivery.Utilities;

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
  public class ContactFilter
  {
    /// <summary>
    /// Gets the id.
    /// </summary>
    /// <value>The id.</value>
    public int Id { get; private set; }

    /// <summary>
    /// Gets the included filter id.
    /// </summary>
    /// <value>The included filter id.</value>
    public TcmUri IncludedFilterId { get; private set; }

    /// <summary>
    /// Gets the preference.
    /// </summary>
    /// <value>The preference.</value>
    public ContactEnabled ContactEnabled { get; private set; }

    /// <summary>
    /// Gets the extended details filter members.
    /// </summary>
    /// <value>The extended details filter members.</value>
    public ExtendedDetailFilters ExtendedDetails { get; internal set; }

    /// <summary>
    /// Gets the keyword filter members.
    /// </summary>
    /// <value>The keyword filter members.</value>
    public KeywordFilters Keywords { get; internal set; }

    /// <summary>
    /// Gets the outbound email filter member.
    /// </summary>
    /// <value>The outbound email filter member.</value>
    public OutboundEmailFilter OutboundEmail { get; internal set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="ContactFilter"/> class.
    /// </summary>
    /// <param name="id">The id.</param>
    /// <param name="contactEnabled">The preference.</param>
    /// <param name="includedFilterId">The included filter id.</param>
    internal ContactFilter(int id, ContactEnabled contactEnabled, TcmUri includedFilterId)
    {
        Id = id;
        IncludedFilterId = includedFilterId;
        ContactEnabled = contactEnabled;
        // OutboundEmail starts with the Any defaults from OutboundEmailFilter, so it is never null
        // after construction. ExtendedDetails and Keywords stay null until they are set
        // internally.
        OutboundEmail = new OutboundEmailFilter {};
    }
  }
}
