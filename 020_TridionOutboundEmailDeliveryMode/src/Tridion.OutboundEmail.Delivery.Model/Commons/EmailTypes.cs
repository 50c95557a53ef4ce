using System;

namespace Tridion.OutboundEmail.ContentDelivery
{
    /// <summary> Email types for adding or selecting contacts to/from profile. </summary>
    [Flags]
    public enum EmailTypes
    {
        /// <summary>
        /// Indicates Html Email Type
        /// </summary>
        Html = 1,

        /// <summary>
        /// Indicates Text Email Type.
        /// </summary>
        Text = 2,

        /// <summary>
        /// Indicates Multipart Email Type.
        /// </summary>
        Multipart = Html | Text
    }
}
