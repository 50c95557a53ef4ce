using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation
{
	/// <summary>
	/// Represents a DTO containing a keyword filter for a contact filter.
	/// </summary>
	[DataContract]
	internal class KeywordFilter
	{
		/// <summary>
		/// Gets or sets the unique id of the keyword.
		/// </summary>
		[DataMember(Name = "keywordId")]
		public string KeywordId { get; set; }
	}
}
