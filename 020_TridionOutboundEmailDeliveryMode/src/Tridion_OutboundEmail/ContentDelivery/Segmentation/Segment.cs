#region using

using System;
using System.Collections.Generic;
using System.Globalization;

using Tridion.OutboundEmail.ContentDelivery.Profile;
using Tridion.OutboundEmail.ContentDelivery.Properties;
using Tridion.OutboundEmail.ContentDelivery.Utilities;

using GarletorSegment = Garletor.AudienceManager.ContentDelivery.Segmentation.Segment;
using OemSegmentsConverters = Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation.SegmentsConverters;
using OemSegmentConverters = Tridion.OutboundEmail.ContentDelivery.Converters.Segmentation.SegmentConverters;
using OemTcmUriConverters = Tridion.OutboundEmail.ContentDelivery.Converters.TcmUriConverters;

#endregion

namespace Tridion.OutboundEmail.ContentDelivery.Segmentation
{
    public class Segment
    {
        #region Properties

        /// <summary>
        /// Used as the key in Segments and matched against the contact's segments in Evaluate.
        /// </summary>
        public TcmUri Id { get; private set; }

        /// <summary>
        /// Gets the title.
        /// </summary>
        /// <value>The title.</value>
        public string Title { get; private set; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>The description.</value>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the creation date.
        /// </summary>
        /// <value>The creation date.</value>
        public DateTime CreationDate { get; private set; }

        /// <summary>
        /// Gets the modification date.
        /// </summary>
        /// <value>The modification date.</value>
        public DateTime ModificationDate { get; private set; }

        /// <summary>
        /// Gets the contact filter member.
        /// </summary>
        /// <value>The contact filter member.</value>
        public ContactFilter ContactFilter { get; internal set; }
        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="Segment" /> class.
        /// </summary>
        /// <param name="id">The ID.</param>
        /// <param name="title">The title.</param>
        /// <param name="description">The description.</param>
        /// <param name="creationDate">The creation date.</param>
        /// <param name="modificationDate">The modification date.</param>
        /// <param name="contactFilter">The database filter.</param>
        internal Segment(TcmUri id, string title, string description, DateTime creationDate, DateTime modificationDate, ContactFilter contactFilter)
        {
          Id = id;
          Title = title;
          Description = description;
          CreationDate = creationDate;
          ModificationDate = modificationDate;
          ContactFilter = contactFilter;
        }
        #endregion

        #region Instance methods

        /// <summary>
        /// Loads all segments.
        /// </summary>
        /// <returns>Dictionary of segments with their ID as key value.</returns>
        /// <exception cref="Tridion.OutboundEmail.ContentDelivery.AudienceManagementException"></exception>
        public static Segments GetSegments()
        {
            try
            {
                        // Any failure while loading or converting is wrapped in
                        // AudienceManagementException, with the original kept as the inner
                        // exception.
                        return OemSegmentsConverters.GarletorToTridion(GarletorSegment.GetSegments());
            }
            catch (Exception ex)
            {
                throw new AudienceManagementException(Resources.ErrUnableToLoadSegments, ex);
            }
        }

        /// <summary>
        /// Retrieves requested segment.
        /// </summary>
        /// <param name="segmentId">Segment Id.</param>
        /// <returns>Segment.</returns>
        public static Segment GetSegment(TcmUri segmentId)
        {
            try
            {
                        // The id conversion runs inside the try, so a failure there also becomes
                        // an AudienceManagementException.
                        return OemSegmentConverters.GarletorToTridion(
                            GarletorSegment.FromId(OemTcmUriConverters.TridionToGarletor(segmentId))
                        );
            }
            catch (Garletor.AudienceManager.ContentDelivery.Exceptions.SegmentDoesNotExistException ex)
            {
                // Rethrown as this library's own type with only the message; the original
                // exception is not attached. This catch must stay ahead of the general one.
                throw new SegmentDoesNotExistException(ex.Message);
            }
            catch (Exception ex)
            {
                    throw new AudienceManagementException(String.Format(CultureInfo.InvariantCulture, Resources.ErrUnableToGetSegment, segmentId), ex);
            }
        }

        /// <summary>
        /// Reloads the cache.
        /// </summary>
        public static void ReloadCache()
        {
            try
            {
                // Only clears the cache; nothing is reloaded here.
                GarletorSegment.ClearCache();
            }
            catch (Exception ex)
            {
                    throw new AudienceManagementException(Resources.ErrUnableToReloadCache, ex);
            }
        }

        /// <summary>
        /// Evaluates if specified contact is valid for current segment filter.
        /// </summary>
        /// <param name="contact">Contact to evaluate.</param>
        /// <returns><c>true</c> if contact is valid for current segment filter, <c>false</c> otherwise.</returns>
        public bool Evaluate(Contact contact)
        {
            // Fetches and converts every segment the contact belongs to, then checks for this Id,
            // so each call costs a full lookup. A null contact throws outside any wrapping.
            return OemSegmentsConverters.GarletorToTridion((GarletorSegment.GetSegmentsForContact(contact.WrappedContact))).ContainsKey(Id);
        }
        #endregion Instance methods
    }
}
