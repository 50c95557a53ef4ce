#region Usings

using Tridion.OutboundEmail.ContentDelivery.Utilities;

#endregion

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    /// <summary>
    /// A single keyword criterion, identified only by its TcmUri.
    /// </summary>
    public class KeywordFilter
    {
      /// <summary>
      /// Gets the id.
      /// </summary>
      /// <value>The id.</value>
      public TcmUri Id { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="KeywordFilter"/> class.
        /// </summary>
        /// <param name="keywordUri">The keyword uri.</param>
        internal KeywordFilter(TcmUri keywordUri)
        {
            Id = keywordUri;
        }
    }
}
