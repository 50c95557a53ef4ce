using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
    /// <summary>
    /// Used as an internal data structure to link segment uris to segments.
    /// </summary>
    public class Segments : Dictionary<TcmUri, Segment>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public Segments()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="segments"></param>
        public Segments(IDictionary<TcmUri, Segment> segments) : base(segments)
        {
        }

        /// <summary>
        /// Dictionary clone with deep object cloning.
        /// </summary>
        /// <returns></returns>
        public Segments CloneSegments()
        {
            // Keys are shared TcmUri references, and only the values are cloned. ToDictionary
            // relies on TcmUri Equals and GetHashCode, like the source dictionary.
            return new Segments(this.ToDictionary(segment => segment.Key, segment => segment.Value.CloneSegment()));
        }
    }
}
