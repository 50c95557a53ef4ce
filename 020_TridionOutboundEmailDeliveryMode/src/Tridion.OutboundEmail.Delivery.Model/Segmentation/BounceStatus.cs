namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary> BounceStatuses for emails </summary>
    public enum BounceStatus
    {
        /// <summary>
        /// used within outbound email segmentation rule
        /// means any values of "NoBounce","SoftBounce" and "HardBounce" represents the semantic "Has a bounce status"
        /// cannot be used in profiling
        /// </summary>
        Any = 0,
        /// <summary>No bounce was counted for this email address.</summary>
        NoBounce = 1,
        /// <summary>The contact did not receive the email.</summary>
        SoftBounce = 2,
        /// <summary>The contact did not receive the email.</summary>
        HardBounce = 3
    }
}
