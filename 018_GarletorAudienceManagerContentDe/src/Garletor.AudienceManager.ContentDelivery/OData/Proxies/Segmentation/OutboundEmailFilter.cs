using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Profile;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation
{
	/// <summary>
	/// Represents a DTO containing an outbound email filter for a contact filter.
	/// </summary>
	[DataContract]
	internal class OutboundEmailFilter
	{
		/// <summary>
		/// Gets or sets the subscribe status.
		/// </summary>
		[DataMember(Name = "subscribeStatus")]
		public SubscribeStatus SubscribeStatus { get; set; }

		/// <summary>
		/// Gets or sets the bounce status.
		/// </summary>
		[DataMember(Name = "bounceStatus")]
		public BounceStatus BounceStatus { get; set; }

		/// <summary>
		/// Gets or sets the email type.
		/// </summary>
		[DataMember(Name = "emailType")]
		public EmailType EmailType { get; set; }

		/// <summary>
		/// Gets or sets the email address as a regular expression.
		/// </summary>
		[DataMember(Name = "emailAddress")]
		public string EmailAddress { get; set; }
	}
}
