/*
 * Contract for a video's like, play and comment counts, each nullable.
 */
using Tridion.Remoting.Contracts;

namespace YouTubeEclProvider
{
	public interface IYouTubeVideoStatistics : IValueObject
	{
		double? NumberOfLikes { get; set; }
		double? NumberOfPlays { get; set; }
		double? NumberOfComments { get; set; }
	}
}
