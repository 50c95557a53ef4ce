namespace Tridion.OutboundEmail.ContentDelivery
{
    /// <summary> BounceStatuses for emails </summary>
    public enum BounceStatus
    {
        /// <summary>No bounce was counted for this email address.</summary>
        NoBounce = 1,
        /// <summary>The contact did not receive the email.</summary>
        SoftBounce = 2,
        /// <summary>The contact did not receive the email.</summary>
        HardBounce = 3
    }
}
