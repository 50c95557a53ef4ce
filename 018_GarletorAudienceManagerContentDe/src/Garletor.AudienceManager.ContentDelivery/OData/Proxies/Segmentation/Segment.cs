using System.Runtime.Serialization;
using Garletor.AudienceManager.ContentDelivery.Serialization;

namespace Garletor.AudienceManager.ContentDelivery.OData.Proxies.Segmentation
{
	/// <summary>
	/// Represents a DTO containing a segment for making a service proxy call.
	/// </summary>
	[DataContract]
	internal class Segment
	{
		/// <summary>
		/// The domain Segment holds this id as a TcmUri; on the wire it stays a plain string.
		/// </summary>
		[DataMember(Name = "id")]
		public string Id { get; set; }

		/// <summary>
		/// Gets or sets the title of the segment.
		/// </summary>
		[DataMember(Name = "title")]
		public string Title { get; set; }

		/// <summary>
		/// Gets or sets the description of the segment.
		/// </summary>
		[DataMember(Name = "description")]
		public string Description { get; set; }

		/// <summary>
		/// Gets or sets the creation date of the segment.
		/// </summary>
		[DataMember(Name = "creationDate")]
		public System.DateTime? CreationDate { get; set; }

		/// <summary>
		/// Gets or sets the time when the segment was modified for the last time.
		/// </summary>
		[DataMember(Name = "modificationDate")]
		public System.DateTime? ModificationDate { get; set; }

		/// <summary>
		/// Gets or sets the title of the publication context.
		/// </summary>
		[DataMember(Name = "contextPublicationTitle")]
		public string ContextPublicationTitle { get; set; }

		/// <summary>
		/// Gets or sets the criteria of a segment which defined which contacts belong to the segment.
		/// </summary>
		[DataMember(Name = "contactFilter")]
		public ContactFilter ContactFilter { get; set; }

		/// <summary>
		/// Serializes this instance into a string using the JSON format.
		/// </summary>
		/// <returns>The string representing this instance in a serialized form.</returns>
		public string Serialize()
		{
			// Uses the DataMember names above as field names, which Deserialize expects back.
			return JsonAudienceManagerSerializer<Segment>.Serialize(this);
		}

		/// <summary>
		/// Deserializes the provided serialized segment into a serialized instance.
		/// </summary>
		/// <param name="serializedSegment">The serialized segment to deserialize.</param>
		/// <returns>A segment instance which is the result of the provided serialized segment.</returns>
		public static Segment Deserialize(string serializedSegment)
		{
			// Null or malformed input is handled by JsonAudienceManagerSerializer, not here.
			return JsonAudienceManagerSerializer<Segment>.Deserialize(serializedSegment);
		}
	}
}
