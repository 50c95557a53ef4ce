using System;


namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// Exception is thrown when accessing a non-existing SegmentContactFilterExtendedDetail value.
    /// </summary>
    public class ExtendedDetailFilterDoesNotExistException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ExtendedDetailFilterDoesNotExistException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        internal ExtendedDetailFilterDoesNotExistException(string message)
            : base(message)
        {
        }

        #endregion
    }
}
