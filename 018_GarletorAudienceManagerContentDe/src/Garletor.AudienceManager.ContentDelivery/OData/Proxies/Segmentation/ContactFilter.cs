using System.Collections.Generic;
using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation
{
	/// <summary>
	/// Represents a DTO containing the contact filters when making a service proxy call
	/// </summary>
	[DataContract]
	internal class ContactFilter
	{
		/// <summary>
		/// Gets or sets the unique id of the contact filter.
		/// </summary>
		[DataMember(Name = "id")]
		public int Id { get; set; }

		/// <summary>
		/// Gets or sets the contact enabled criteria for this contact filter.
		/// </summary>
		[DataMember(Name = "contactEnabled")]
		public ContactEnabled ContactEnabled { get; set; }

		/// <summary>
		/// Gets or sets the included filter of the contact filter.
		/// </summary>
		[DataMember(Name = "includedFilter")]
		public string IncludedFilter { get; set; }

		/// <summary>
		/// Gets or sets outbound email filters. Combines the following filters: subscribe status, bounce status, email type and email address.
		/// </summary>
		[DataMember(Name = "outboundEmailFilter")]
		public OutboundEmailFilter OutboundEmailFilter { get; set; }

		/// <summary>
		/// Gets or sets the keywords operator for this extended detail filter.
		/// </summary>
		[DataMember(Name = "keywordsOperator")]
		public KeywordsOperator KeywordsOperator { get; set; }

		/// <summary>
		/// Gets or sets the keyword filters.
		/// </summary>
		[DataMember(Name = "keywordFilters")]
		public List<KeywordFilter> KeywordFilters { get; set; }

		/// <summary>
		/// Gets or sets the extended detail filters.
		/// </summary>
		[DataMember(Name = "extendedDetailFilters")]
		public List<ExtendedDetailFilter> ExtendedDetailFilters { get; set; }
	}
}
