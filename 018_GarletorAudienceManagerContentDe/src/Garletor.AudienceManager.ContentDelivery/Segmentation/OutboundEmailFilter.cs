using Garletor.AudienceManager.ContentDelivery.Profile;

namespace Garletor.AudienceManager.ContentDelivery.Segmentation
{
	/// <summary>
	/// Represents an outbound email filter.
	/// </summary>
	public class OutboundEmailFilter
	{
		/// <summary>
		/// Gets or sets the subscribe status.
		/// </summary>
		public SubscribeStatus SubscribeStatus { get; set; }

		/// <summary>
		/// Gets or sets the bounce status.
		/// </summary>
		public BounceStatus BounceStatus { get; set; }

		/// <summary>
		/// Gets or sets the email type.
		/// </summary>
		public EmailType EmailType { get; set; }

		/// <summary>
		/// Gets or sets the email address as a regular expression.
		/// </summary>
		public string EmailAddress { get; set; }

		/// <summary>
		/// Returns a cloned instance of the outbound email filter.
		/// </summary>
		/// <returns>A cloned instance of the outbound email filter.</returns>
		public OutboundEmailFilter CloneFilter()
		{
			// Copies each member individually; a property added to this class must also be added
			// here or clones will drop it.
			return new OutboundEmailFilter
			{
				SubscribeStatus = SubscribeStatus,
				BounceStatus = BounceStatus,
				EmailType = EmailType,
				EmailAddress = EmailAddress
			};
		}
	}
}
