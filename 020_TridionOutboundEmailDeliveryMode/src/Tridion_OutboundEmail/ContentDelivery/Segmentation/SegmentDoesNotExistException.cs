using System;

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
  /// <summary>
  /// Exception is thrown when segment does not exist. 
  /// </summary>
  public class SegmentDoesNotExistException : Exception
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SegmentDoesNotExistException" /> class.
    /// </summary>
    /// <param name="message">The message.</param>
    internal SegmentDoesNotExistException(string message)
      : base(message)
    {
    }
    #endregion
  }
}
