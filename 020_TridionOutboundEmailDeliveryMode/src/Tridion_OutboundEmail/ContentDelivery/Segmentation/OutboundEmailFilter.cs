namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
  public class OutboundEmailFilter
  {
    /// <summary>
    /// Gets the bounce status.
    /// </summary>
    /// <value>The bounce status.</value>
    public BounceStatus BounceStatus { get; internal set; }

    /// <summary>
    /// Gets the subscribe status.
    /// </summary>
    /// <value>The subscribe status.</value>
    public SubscribeStatus SubscribeStatus { get; internal set; }

    /// <summary>
    /// Gets the email type.
    /// </summary>
    /// <value>The email type.</value>
    public EmailType EmailType { get; internal set; }

    /// <summary>
    /// Gets the email address.
    /// </summary>
    /// <value>The email address.</value>
    public string EmailAddress { get; internal set; }

    /// <summary>
    /// Initializes a new instance of the <see cref="OutboundEmailFilter"/> class.
    /// </summary>
    internal OutboundEmailFilter()
    {
      // Each status starts at Any and the address at null until they are set internally.
      BounceStatus = BounceStatus.Any;
      SubscribeStatus = SubscribeStatus.Any;
      EmailType = EmailType.Any;
      EmailAddress = null;
    }
  }
}
