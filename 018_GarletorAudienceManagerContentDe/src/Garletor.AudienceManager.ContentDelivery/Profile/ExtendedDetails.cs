using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using Garletor.AudienceManager.ContentDelivery.OData.Client;
using Garletor.AudienceManager.ContentDelivery.Properties;

namespace Garletor.AudienceManager.ContentDelivery.Profile
{
	/// <summary>
	/// Represents a collection of extended details.
	/// </summary>
	public class ExtendedDetails : List<ExtendedDetail>
	{
		/// <summary>
		/// A cache of extended details loaded from the Audience Manager database while processing a single request.
		/// </summary>
		/// <remarks>
		/// If extended details are not loaded yet during the course of servicing a request, an empty
		/// extended detail container is provided. When this instance contains at least one extended detail
		/// it is guaranteed only to contain the structure (i.e.: FieldName, Id and OrdinalPosition), but not
		/// the field value.
		/// </remarks>
		private static ExtendedDetails _extendedDetailsStructureCache;

		/// <summary>
		/// A static object instance to lock on when loading the extended details structure to prevent retrieving
		/// multiple copies when more threads call this method, as will happen in the context service.
		/// </summary>
		private static readonly object LockObject = new object();

		/// <summary>
		/// Gets the name of the unique index in Audience Manager.
		/// </summary>
		/// <remarks>
		/// The unique index resides within the Address book, so this is unique is only unique within the address book and not within the whole Audience Manager database.
		/// </remarks>
		public string UniqueIndexName { get; internal set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtendedDetails" /> class.
		/// </summary>
		/// <param name="details">the detail collection to initialize with.</param>
		internal ExtendedDetails(IEnumerable<ExtendedDetail> details) : base(details)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="ExtendedDetails" /> class.
		/// </summary>
		/// <remarks>
		/// This constructor is used to give out the default collection object.
		/// </remarks>
		internal ExtendedDetails() : base(new List<ExtendedDetail>())
		{
		}

		/// <summary>
		/// Gets an extended detail by its field name.
		/// </summary>
		/// <param name="extendedDetailName">The field name to retrieve the corresponding extended detail object for.</param>
		/// <returns>An extended detail object corresponding to the provided field name.</returns>
		/// <exception cref="InvalidOperationException">If no extended detail was found for the given field name.</exception>
		public ExtendedDetail this[string extendedDetailName]
		{
			get
			{
				// Matching is case-insensitive with invariant rules. If two names differ only by
				// case, the first in list order wins.
				ExtendedDetail detail = this.FirstOrDefault(extended => extended.FieldName.Equals(extendedDetailName, StringComparison.InvariantCultureIgnoreCase));
				if (detail == null)
				{
					// A missing name throws instead of returning null; HasExtendedDetail can be
					// used to test first.
					throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ErrExtendedDetailNotFound, extendedDetailName));
				}

				return detail;
			}
		}

		/// <summary>
		/// Checks whether an extended detail collection contains an extended detail by its field name.
		/// </summary>
		/// <param name="extendedDetailName">The field name to check whether a corresponding extended detail object exists for.</param>
		/// <returns><c>True</c> when an extended detail object exists in the list for the give field name, otherwise <c>False</c>.</returns>
		public bool HasExtendedDetail(string extendedDetailName)
		{
			// Uses the same comparison as the indexer, so a true result means the indexer will not
			// throw for that name.
			return this.Any(detail => detail.FieldName.Equals(extendedDetailName, StringComparison.InvariantCultureIgnoreCase));
		}

		/// <summary>
		/// Gets only the extended detail fields which are identification fields for Audience Manager.
		/// </summary>
		public IEnumerable<ExtendedDetail> IdentificationFields => this.Where(detail => detail.IsIdentificationField);

		/// <summary>
		/// Gets or sets the email address marked extended detail.
		/// </summary>
		/// <exception cref="InvalidOperationException">If no email address marked extended detail exists in Audience Manager.</exception>
		public string EmailAddress
		{
			get
			{
				return GetEmailAddressDetail().StringValue;
			}
			set
			{
				GetEmailAddressDetail().StringValue = value;
			}
		}

		/// <summary>
		/// Find the EmailAddress detail from the detail collection
		/// </summary>
		/// <returns>The extended detail which is flagged as being the email address.</returns>
		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "The lambda's are not seen by the compiler.")]
		private ExtendedDetail GetEmailAddressDetail()
		{
			// No email-flagged detail returns null and throws below. More than one makes
			// SingleOrDefault itself throw InvalidOperationException.
			ExtendedDetail emailAddressDetail = this.SingleOrDefault(detail => detail.IsEmail);
			if (emailAddressDetail == null)
			{
				throw new InvalidOperationException(Resources.ErrEmailAddressDetailNotFound);
			}

			return emailAddressDetail;
		}

		/// <summary>
		/// Gets the extended details for the only address book available from the cache if they exist. Otherwise, new details are loaded from the Audience Manager database.
		/// </summary>
		public static ExtendedDetails GetExtendedDetailsFromCache()
		{
			// The cache is loaded once, and each caller then gets a deep copy. Setting values on
			// the returned details never alters the shared structure.
			LoadExtendedDetailStructureCache();
			return _extendedDetailsStructureCache.Clone();
		}

		/// <summary>
		/// Performs a load of all extended details for given address book, if they don't exist in cache.
		/// </summary>
		private static void LoadExtendedDetailStructureCache()
		{
			// Ensure that we're only loading once.
			lock (LockObject)
			{
				// Another thread could be waiting on cache to load, so check again.
				if (_extendedDetailsStructureCache != null)
				{
					return;
				}

				// The context cache is cleared before CurrentPublicationId is read, as in the
				// other service calls.
				PublicationContext.ClearCache();

				// Filled once under the lock and kept with no expiry until
				// UnloadExtendedDetailStructureCache. This differs from the one-minute expiry of
				// the segment cache.
				_extendedDetailsStructureCache = AudienceManagerServiceClient.GetInstance(PublicationContext.CurrentPublicationId).GetExtendedDetailStructure();
			}
		}

		/// <summary>
		/// Returns a new extended details instance with the exact same properties values as the current extended details instance.
		/// </summary>
		/// <returns>A new extended details instance with the exact same properties values as the current extended details instance.</returns>
		public ExtendedDetails Clone()
		{
			// Each detail is cloned individually. UniqueIndexName is set separately because the
			// List constructor copies only the items.
			return new ExtendedDetails(this.Select(detail => detail.Clone()))
			{
				UniqueIndexName = UniqueIndexName
			};
		}

		/// <summary>
		/// Unloads the extended detail structure cache.
		/// Should only be used locally to clean caches: all future call to GetExtendedDetailsFromCache will re-run full queries and re-populate the cache
		/// </summary>
		public static void UnloadExtendedDetailStructureCache()
		{
			// After this, the next GetExtendedDetailsFromCache reloads from the service inside the
			// lock.
			_extendedDetailsStructureCache = null;
		}
	}
}
