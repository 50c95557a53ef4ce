using System.Collections.Generic;
using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile
{
	/// <summary>
	/// Represents a DTO containing an extended detail structure when making a service proxy call
	/// </summary>
	[DataContract]
	internal class ExtendedDetailStructure
	{
		/// <summary>
		/// Extended detail definitions, under the same "extendedDetails" name that Contact uses.
		/// </summary>
		[DataMember(Name = "extendedDetails")]
		public List<Profile.ExtendedDetail> ExtendedDetails { get; set; }

		/// <summary>
		/// Per ExtendedDetails, this index is only unique within one address book.
		/// </summary>
		[DataMember(Name = "uniqueIndexName")]
		public string UniqueIndexName { get; set; }
	}
}
