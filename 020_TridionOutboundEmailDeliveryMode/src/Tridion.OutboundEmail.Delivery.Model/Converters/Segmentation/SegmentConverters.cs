/*
 * Converts a segment between the Tridion and Garletor types. The id goes through its conversion
 * extension methods, title, description and both dates are copied, and the contact filter goes
 * through ContactFilterConverters. GarletorToTridion builds the result with the Tridion
 * constructor, while the other direction fills an object initializer.
 */
using System;
using Tridion.OutboundEmail.ContentDelivery.Segmentation;

namespace Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation
{
    using Garletor.AudienceManager.ContentDelivery.Segmentation;

    internal class SegmentConverters
    {
        public static Segment TridionToGarletor(ContentDelivery.Segmentation.Segment tridionSegment)
        {
            return new Segment
            {
                Id = tridionSegment.Id.TridionToGarletor(),
                Title = tridionSegment.Title,
                Description = tridionSegment.Description,
                CreationDate = tridionSegment.CreationDate,
                ModificationDate = tridionSegment.ModificationDate,
                ContactFilter = ContactFilterConverters.TridionToGarletor(tridionSegment.ContactFilter)
            };
        }

        public static ContentDelivery.Segmentation.Segment GarletorToTridion(Segment garletorSegment)
        {
            // The Garletor dates are nullable, but the Tridion constructor takes a plain DateTime.
            // A missing date therefore becomes DateTime.MinValue, and after conversion it can no
            // longer be told apart from a real MinValue.
            var creationDate = garletorSegment.CreationDate.HasValue ? garletorSegment.CreationDate.Value : DateTime.MinValue;
            var modificationDate = garletorSegment.ModificationDate.HasValue ? garletorSegment.ModificationDate.Value : DateTime.MinValue;

            return new ContentDelivery.Segmentation.Segment(
                garletorSegment.Id.GarletorToTridion(),
                garletorSegment.Title,
                garletorSegment.Description,
                creationDate,
                modificationDate,
                ContactFilterConverters.GarletorToTridion(garletorSegment.ContactFilter)
                );
        }
    }
}
