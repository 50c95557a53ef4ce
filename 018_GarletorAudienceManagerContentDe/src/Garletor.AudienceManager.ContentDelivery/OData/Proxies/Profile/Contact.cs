using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Profile;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Profile
{
	/// <summary>
	/// Represents a DTO containing a contact for making a service proxy call.
	/// </summary>
	[DataContract]
	internal class Contact
	{
		/// <summary>
		/// Gets or sets the unique tri-partite id of this contact instance within Audience Manager.
		/// </summary>
		[DataMember(Name = "internalId")]
		public int InternalId { get; set; }

		/// <summary>
		/// Gets or sets the unique id of the contact inside the contact management system.
		/// </summary>
		[DataMember(Name = "managementSystemContactId")]
		public string ManagementSystemContactId { get; set; }

		/// <summary>
		/// Gets or sets the address book this contact belongs to.
		/// </summary>
		[DataMember(Name = "addressbookId")]
		public int AddressbookId { get; set; }

		/// <summary>
		/// Gets or sets the mailing unique id.
		/// </summary>
		[DataMember(Name = "mailingUri")]
		public string MailingUri { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this contact is enabled.
		/// </summary>
		[DataMember(Name = "enabled")]
		public bool Enabled { get; set; }

		/// <summary>
		/// Gets or sets the date/time when this contact was created.
		/// </summary>
		[DataMember(Name = "creationDate")]
		public System.DateTime CreationDate { get; set; }

		/// <summary>
		/// Gets or sets the email type - text or html - this contact prefers.
		/// </summary>
		[DataMember(Name = "emailType")]
		public EmailType EmailType { get; set; }

		/// <summary>
		/// Gets or sets the bounce status of this contact.
		/// </summary>
		[DataMember(Name = "bounceStatus")]
		public BounceStatus BounceStatus { get; set; }

		/// <summary>
		/// Gets or sets the subscription status of this contact.
		/// </summary>
		[DataMember(Name = "subscribeStatus")]
		public SubscribeStatus SubscribeStatus { get; set; }

		/// <summary>
		/// Gets the extended details of the contact.
		/// </summary>
		[DataMember(Name = "extendedDetails")]
		public ExtendedDetails ExtendedDetails { get; set; }

		/// <summary>
		/// Gets the keywords the contact is associated with.
		/// </summary>
		[DataMember(Name = "keywords")]
		public Keywords Keywords { get; set; }

		/// <summary>
		/// Serializes this contact to a JSON string for the proxy call. The DataMember names above
		/// are the field names handed to the serializer, so renaming one changes what the service
		/// receives.
		/// </summary>
		public string Serialize()
		{
			return JsonAudienceManagerSerializer<Contact>.Serialize(this);
		}

		/// <summary>
		/// Builds a contact from a JSON string, the counterpart of Serialize. Fields missing from
		/// the input keep their default values.
		/// </summary>
		public static Contact Deserialize(string serializedContact)
		{
			return JsonAudienceManagerSerializer<Contact>.Deserialize(serializedContact);
		}
	}
}
