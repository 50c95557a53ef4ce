using System;
using System.Globalization;
using Garletor.AudienceManager.ContentDelivery.Exceptions;
using Garletor.AudienceManager.ContentDelivery.OData.Client;
using Garletor.AudienceManager.ContentDelivery.Profile;
using Garletor.AudienceManager.ContentDelivery.Properties;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
	/// <summary>
	/// Represents a marketing segment which is a group of contacts which match a set of criteria.
	/// </summary>
	public class Segment
	{
		/// <summary>
		/// Holds the date and time when the cached segments has been reloaded. After this time, or when no cached segments are available, new segments will be reloaded from the CD API.
		/// </summary>
		private static DateTime _cachedSegmentsDateTimeReloaded = DateTime.MinValue;

		/// <summary>
		/// Cache containing all segments that are already retrieved during a single request.
		/// </summary>
		private static Segments _cachedSegments;

		/// <summary>
		/// A static object instance to lock on when loading the segments to prevent retrieving multiple copies when more threads call this method, as will happen in the context service.
		/// </summary>
		private static readonly object LockObject = new object();

		/// <summary>
		/// Gets or sets the unique id of the segment expressed as a TCM uri.
		/// </summary>
		/// <remarks>
		/// The segment id has item type 'Segment'.
		/// </remarks>
		public TcmUri Id { get; set; }

		/// <summary>
		/// Gets or sets the title of the segment.
		/// </summary>
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the description of the segment.
		/// </summary>
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the creation date of the segment.
		/// </summary>
		/// <remarks>
		/// Returned time value conforms to the Coordinated Universal Time (UTC) kind.
		/// </remarks>
		public DateTime? CreationDate { get; set; }

		/// <summary>
		/// Gets or sets the time when the segment was modified for the last time.
		/// </summary>
		/// <remarks>
		/// Returned time value conforms to the Coordinated Universal Time (UTC) kind.
		/// </remarks>
		public DateTime? ModificationDate { get; set; }

		/// <summary>
		/// Gets or sets the title of the publication context.
		/// </summary>
		public string ContextPublicationTitle { get; set; }

		/// <summary>
		/// Gets or sets the criteria of a segment which defined which contacts belong to the segment.
		/// </summary>
		public ContactFilter ContactFilter { get; set; }

		/// <summary>
		/// Gets all the marketing segments defined in the Audience Manager database.
		/// </summary>
		/// <returns>An array of the segments defined in the Audience Manager database.</returns>
		public static Segments GetSegments()
		{
			// The result is a clone of the cache, so callers may change it without affecting other
			// callers.
			return LoadSegments();
		}

		/// <summary>
		/// Gets a specific marketing segment by its unique id.
		/// </summary>
		/// <param name="segmentId">The unique id of the segment expressed as a TCM uri.</param>
		/// <returns>The marketing segment uniquely identified by the specified id if it exists.</returns>
		/// <exception cref="ArgumentException">
		/// Thrown when the provided segment id is not a valid Segment uri.
		/// </exception>
		/// <exception cref="SegmentDoesNotExistException">
		/// Thrown when the provided segment id does not match any existing marketing segment.
		/// </exception>
		public static Segment FromId(TcmUri segmentId)
		{
			// The item type is checked before the cache is touched, so a non-segment uri throws
			// without any service call.
			if (segmentId.ItemType != ItemType.Segment)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.ErrNoSegmentUri, segmentId));
			}

			if (!LoadSegments().TryGetValue(segmentId, out Segment segment))
			{
				throw new SegmentDoesNotExistException(string.Format(CultureInfo.InvariantCulture, Resources.ErrSegmentNotFound, segmentId));
			}

			// The returned segment is independent of the shared cache.
			return segment.CloneSegment();
		}

		/// <summary>
		/// Checks whether a specific marketing segment exists by its unique id.
		/// </summary>
		/// <param name="segmentId">The unique id of the segment expressed as a TCM uri.</param>
		/// <returns><c>True</c> when the marketing segment uniquely identified by the specified id exists, otherwise <c>False</c>.</returns>
		/// <exception cref="ArgumentException">
		/// Thrown when the provided segment id is not a valid Segment uri.
		/// </exception>
		public static bool Exists(TcmUri segmentId)
		{
			if (segmentId.ItemType != ItemType.Segment)
			{
				throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, Resources.ErrNoSegmentUri, segmentId));
			}

			return LoadSegments().ContainsKey(segmentId);
		}

		/// <summary>
		/// Gets all segments to which the provided contact is associated with.
		/// </summary>
		/// <param name="contact">The contact for which the membership of marketing segments needs to be checked.</param>
		/// <returns>An array of all segments to which the provided contact is associated with.</returns>
		public static Segments GetSegmentsForContact(Contact contact)
		{
			// Not cached: every call goes to the service.
			PublicationContext.ClearCache();

			return AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).GetSegmentsForContact(contact);
		}

		/// <summary>
		/// Does the actual list of segments. Retrieves the segments from the service if they
		/// don't already exist.
		/// </summary>
		/// <returns>The segments.</returns>
		private static Segments LoadSegments()
		{
			// Ensure that we're only loading once.
			lock (LockObject)
			{
				// Are segments cached?
				if (ReloadSegmentsCache())
				{
					// This runs under the lock, so only one thread calls the service. Threads
					// waiting on the lock then read the fresh cache.
					PublicationContext.ClearCache();
					_cachedSegments = AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).GetSegments();
					// Stamped only after GetSegments returns. If that call throws, both the cache
					// and the stamp stay unchanged and the next call retries.
					_cachedSegmentsDateTimeReloaded = DateTime.Now;
				}

				// Cloned inside the lock so a concurrent reload cannot replace the cache midway
				// through the copy.
				return _cachedSegments.CloneSegments();
			}
		}

		/// <summary>
		/// Checks whether new segments must be loaded or the cached segments are still within the expiration time.
		/// </summary>
		/// <returns></returns>
		private static bool ReloadSegmentsCache()
		{
			// Null at startup or after ClearCache forces a reload whatever the timestamp says.
			if (_cachedSegments == null)
			{
				// Cache is empty, we must reload segments
				return true;
			}
			else
			{
				// One-minute expiry on local wall-clock time: after a reload at 10:00:00, a call
				// at 10:00:59 uses the cache and a call at 10:01:00 reloads.
				return DateTime.Now.Subtract(_cachedSegmentsDateTimeReloaded).TotalMinutes >= 1;
			}
		}

		/// <summary>
		/// (Re-)Initializes the cached list of segments
		/// </summary>
		public static void ClearCache()
		{
			// The timestamp is left as is. The null check in ReloadSegmentsCache alone forces the
			// next load.
			_cachedSegments = null;
		}

		/// <summary>
		/// Returns a new segment instance with the exact same properties values as the current segment instance.
		/// </summary>
		/// <returns>A new segment instance with the exact same properties values as the current segment instance.</returns>
		public Segment CloneSegment()
		{
			// ContactFilter is cloned through CloneFilter; the remaining members are copied as
			// they are.
			return new Segment
			{
				Id = Id,
				Title = Title,
				Description = Description,
				CreationDate = CreationDate,
				ModificationDate = ModificationDate,
				ContextPublicationTitle = ContextPublicationTitle,
				ContactFilter = ContactFilter.CloneFilter()
			};
		}
	}
}
