/*
 * Holds a video's like, play and comment counts as a schema value object; any count may be null
 * when the API response left it out.
 */
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.Remoting.Contracts;

namespace YouTubeEclProvider
{
	[Schema("", "Statistics")]
	public class YouTubeVideoStatistics : IYouTubeVideoStatistics
	{
		[SchemaField(false, true, "Number of Likes")]
		public virtual double? NumberOfLikes { get; set; }

		[SchemaField(false, true, "Number of Plays")]
		public virtual double? NumberOfPlays { get; set; }

		[SchemaField(false, true, "Number of Comments")]
		public virtual double? NumberOfComments { get; set; }

		/// <summary>
		/// Leaves all three counts null.
		/// </summary>
		public YouTubeVideoStatistics()
		{
		}

		/// <summary>
		/// Every count is optional, so callers can pass only what the API returned.
		/// </summary>
		public YouTubeVideoStatistics(double? numberOfLikes = null, double? numberOfPlays = null, double? numberOfComments = null)
		{
			this.NumberOfLikes = numberOfLikes;
			this.NumberOfPlays = numberOfPlays;
			this.NumberOfComments = numberOfComments;
		}
	}
}
