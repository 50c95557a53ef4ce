/*
 * Declares the contact-profile enums of the OData client model. OriginalNameAttribute ties each
 * CLR name to the name the OData service uses, which here is the same text. Their values start at
 * 0, one below the matching proxy and public Profile enums, which start at 1.
 */
namespace Garletor.AudienceManager.ContentDelivery.OData.Client
{
    /// <summary>
    /// A numeric cast from this enum to the public or proxy BounceStatus shifts the member: client
    /// SoftBounce (1) lands on None (1).
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("BounceStatus")]
    public enum BounceStatus : int
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("None")]
        None = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("SoftBounce")]
        SoftBounce = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("HardBounce")]
        HardBounce = 2,
    }

    /// <summary>
    /// Client Html (0) has no named counterpart in the 1-based EmailType enums.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("EmailType")]
    public enum EmailType : int
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Html")]
        Html = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Text")]
        Text = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("MultiPart")]
        MultiPart = 2,
    }

    /// <summary>
    /// This enum numbers its members 0 to 3, while the proxy and public enums use 1, 2, 4 and 8.
    /// Cast by number, client Decimal (2) lands on Integer (2).
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("ExtendedDetailType")]
    public enum ExtendedDetailType : int
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("String")]
        String = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Integer")]
        Integer = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Decimal")]
        Decimal = 2,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Date")]
        Date = 3,
    }

    /// <summary>
    /// Unsubscribed is 0 here but 1 in the proxy and public enums.
    /// </summary>
    [global::Microsoft.OData.Client.OriginalNameAttribute("SubscribeStatus")]
    public enum SubscribeStatus : int
    {
        [global::Microsoft.OData.Client.OriginalNameAttribute("Unsubscribed")]
        Unsubscribed = 0,
        [global::Microsoft.OData.Client.OriginalNameAttribute("Subscribed")]
        Subscribed = 1,
        [global::Microsoft.OData.Client.OriginalNameAttribute("OptedIn")]
        OptedIn = 2,
    }
}
