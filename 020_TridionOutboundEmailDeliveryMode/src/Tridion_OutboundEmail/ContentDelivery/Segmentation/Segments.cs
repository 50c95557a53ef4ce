using System.Collections.Generic;
using Tridion.OutboundEmail.ContentDelivery.Profile;
using Tridion.OutboundEmail.ContentDelivery.Utilities;

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
  public class Segments : Dictionary<TcmUri, Segment>
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="Segments" /> class.
    /// </summary>
    /// <param name="segments">The segments.</param>
    internal Segments(Dictionary<TcmUri, Segment> segments)
      : base(segments)
    {
    }

    /// <summary>
    /// Generates segment list and checks if the contact fits in them.
    /// </summary>
    /// <param name="contact">Contact to evaluate.</param>
    public static IDictionary<TcmUri, Segment> Evaluate(Contact contact)
    {
      IDictionary<TcmUri, Segment> filteredSegments = new Dictionary<TcmUri, Segment>();

      // Loads all segments once, but each Evaluate call below queries the contact's segments
      // again, so n segments mean n lookups.
      var segments = Segment.GetSegments();
      foreach (var segment in segments.Values)
      {
        if (segment.Evaluate(contact))
        {
          filteredSegments.Add(segment.Id, segment);
        }
      }

      return filteredSegments;
    }
  }
}
