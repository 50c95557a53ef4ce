using System.Linq;
using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Tracking
{
	/// <summary>
	/// Represents a DTO for containing the info returned back from a successful call trough the service proxy.
	/// </summary>
	[DataContract]
	internal class TrackingResult
	{
		/// <summary>
		/// Gets or sets the local linkUrl in a tracked URL.
		/// Contains the modified URL, when using single geo routing this will return the local linkUrl in a tracked URL.
		/// </summary>
		[DataMember(Name = "linkUrl")]
		public string LinkUrl { get; set; }

		/// <summary>
		/// Gets or sets the global linkItemId in a tracked URL, positive if active email link action was performed, negative if preview link action was performed. 
		/// Contains the modified URL, when using single geo routing this will return the global linkItemId in a tracked URL, positive if active email link action was performed, negative if preview link action was performed.
		/// </summary>
		[DataMember(Name = "linkItemId")]
		public string LinkItemId { get; set; }
	}
}
