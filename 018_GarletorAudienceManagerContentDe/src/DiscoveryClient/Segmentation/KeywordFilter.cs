using System.Xml.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
    /// <summary>
    /// Keyword filter that identifies its keyword with a <see cref="TcmUri"/>.
    /// </summary>
    public class KeywordFilter
    {
        /// <summary>
        /// Gets or sets the keyword id.
        /// </summary>
        /// <value>The keyword id.</value>
        public TcmUri KeywordId { get; set; }

        /// <summary>
        /// Clone filter
        /// </summary>
        public KeywordFilter CloneFilter()
        {
            // The TcmUri reference is shared with the clone, so setting its fields changes both
            // keyword filters.
            return new KeywordFilter
                       {
                           KeywordId = KeywordId
                       };
        }
    }
}
