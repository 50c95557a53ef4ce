using System.Linq;
using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Tracking
{
	/// <summary>
	/// Represents a DTO for passing track-able data to Audience Manager through the Service Proxy.
	/// </summary>
	[DataContract]
	internal class TrackingData
	{
		/// <summary>
		/// Gets or sets the query string from a clicked link.
		/// Contains the email query string parameters as sent by Audience Manager which need to be validated in CDEL.
		/// </summary>
		[DataMember(Name = "queryStringParam")]
		public string QueryStringParam { get; set; }

		/// <summary>
		/// Gets or sets the tracking action.
		/// Contains the type of tracking action to perform with this instance.
		/// </summary>
		[DataMember(Name = "trackingAction")]
		public TrackingAction TrackingAction { get; set; }
	}
}
