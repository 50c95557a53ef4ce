/*
 * Builds YouTube video entities from XML returned by the YouTube videos API. GetVideo fetches a
 * video by id and constructs a full entity. The constructor fills identity, parent channel,
 * authorship, dates, thumbnail and icon from the element; with loadAdditionalInfo it also fills
 * size, description, tags and category, and makes a second request for duration and statistics.
 * When no parent identity is supplied, the owning channel id is read from the element or fetched.
 * The video is updatable when that channel is in YouTube.UpdatableChannels, and API calls inside
 * the constructor block on their tasks.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Xml.Linq;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Exception;

namespace YouTubeEclProvider
{
	[Schema("", "YouTube Video")]
	public class YouTubeVideo : MultimediaBase
	{
		/// <summary>
		/// Type tags set on the Thumbnail and Icon binary references so the two can be told apart.
		/// </summary>
		public static readonly string ThumbnailType = "thumbnail";
		public static readonly string IconType = "icon";

		[SchemaField(false, false, "Description")]
		[Multiline(10)]
		public virtual string Description { get; set; } = string.Empty;

		[SchemaField(false, false, "Tags")]
		public override System.Collections.Generic.IList<string> Tags { get; set; } = new System.Collections.Generic.List<string>();

		public virtual string CategoryId { get; }

		[SchemaField(false, false, "Upload DateTimeOffset")]
		public virtual DateTimeOffset? UploadDateTimeOffset { get; set; }

		[SchemaField(false, false, "Upload DateTime")]
		public virtual DateTime? UploadDateTime { get; set; }

		/// <summary>
		/// Running time in milliseconds, as computed by GetDuration.
		/// </summary>
		[SchemaField(false, true, "Running Time")]
		public virtual int? Duration { get; }

		[SchemaField(false, true, "Statistics")]
		public virtual YouTubeVideoStatistics Statistics { get; set; }

		public YouTubeVideo()
		{
		}

		/// <summary>
		/// Needs an identity, an id or a video element. Without an element, only identity, parent
		/// and title are set, and a null parentIdentity then costs a blocking API call to look up
		/// the channel.
		/// </summary>
		public YouTubeVideo(IEntityIdentity parentIdentity, IEntityIdentity identity, string id = null, string title = null, XElement videoElement = null, bool loadAdditionalInfo = false)
		{
			if (identity == null && string.IsNullOrWhiteSpace(id) && videoElement == null)
			{
				throw new ArgumentNullException("Identity, Id or YouTube XML response should be specified.");
			}

			this.Identity = identity;
			this.ParentIdentity = parentIdentity;
			this.Title = title ?? videoElement?.Element("snippet")?.Element("title")?.Value ?? string.Empty;

			if (identity == null)
			{
				// With no id given, the video id is read from contentDetails/videoId of the
				// element.
				this.Identity = new EntityIdentity(id ?? videoElement?.Element("contentDetails")?.Element("videoId").Value, StructureType.File)
				{
					NamespaceId = identity?.NamespaceId ?? parentIdentity?.NamespaceId,
					LocaleId = identity?.LocaleId ?? parentIdentity?.LocaleId,
					Type = YouTube.VideoType
				};
			}

			if (parentIdentity == null)
			{
				var parentId = GetParendId(this.Identity.Id, videoElement).GetAwaiter().GetResult();

				this.ParentIdentity = new EntityIdentity(parentId, StructureType.Folder)
				{
					NamespaceId = identity?.NamespaceId,
					LocaleId = identity?.LocaleId,
					Type = YouTube.UserType
				};
			}

			// Sets the inherited multimedia fields to empty defaults before the element's values
			// overwrite some of them.
			if (videoElement != null)
			{
				this.Width = 0;
				this.Height = 0;
				this.CreatedBy = string.Empty;
				this.CreatedAt = null;
				this.UploadUrl = null;
				this.Variants = new System.Collections.Generic.List<Tridion.ConnectorFramework.Contracts.Content.IMultimediaVariant>();
				this.ThumbnailETag = null;
				this.BinaryReference = null;

				if (loadAdditionalInfo)
				{
					// Width and height come from the high thumbnail, not from the video itself.
					this.Width = int.Parse(videoElement.Element("snippet").Element("thumbnails").Element("high").Element("width").Value, CultureInfo.InvariantCulture);
					this.Height = int.Parse(videoElement.Element("snippet").Element("thumbnails").Element("high").Element("height").Value, CultureInfo.InvariantCulture);
					this.Description = GetDescription(videoElement);
					this.Tags = videoElement.Element("snippet").Elements("tags").Select(s => s.Value).ToList();
					this.CategoryId = videoElement.Element("snippet").Element("categoryId").Value;

					// A second request, for duration and the like, view and comment counts; its
					// root is what the Get helpers below read.
					var details = YouTube.GetYouTubeResponse($"videos?part=contentDetails,statistics&id={this.Identity.Id}&fields=items(contentDetails/duration,statistics(commentCount,likeCount,viewCount))", null).GetAwaiter().GetResult().Root;
					this.Duration = GetDuration(details);
					this.Statistics = new YouTubeVideoStatistics(GetNumberOfLikes(details), GetNumberOfPlays(details), GetNumberOfComments(details));
				}

				// The element's etag serves as the thumbnail ETag.
				this.ThumbnailETag = videoElement.Element("etag").Value;
				this.CreatedBy = videoElement.Element("snippet").Element("channelTitle").Value;
				this.CreatedAt = DateTimeOffset.ParseExact(videoElement.Element("snippet").Element("publishedAt").Value, "yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
				this.LastModifiedAt = this.CreatedAt;
				this.LastModifiedBy = this.CreatedBy;

				// Both upload fields mirror the publish time, one as a DateTimeOffset and one as
				// its DateTime part.
				this.UploadDateTimeOffset = this.LastModifiedAt;
				this.UploadDateTime = this.LastModifiedAt?.DateTime;

				this.ExternalUrl = "https://www.youtube.com/watch?v=" + Identity.Id;

				var thumbnailUrl = videoElement.Element("snippet").Element("thumbnails").Element("high").Element("url").Value;

				// Points at the medium-quality image: a URL ending in /hqdefault.jpg becomes
				// /mqdefault.jpg.
				thumbnailUrl = thumbnailUrl?.Replace("/hqdefault.", "/mqdefault.");

				this.Thumbnail = new BinaryReference
				{
					NamespaceId = identity?.NamespaceId ?? parentIdentity?.NamespaceId,
					Id = thumbnailUrl,
					Type = YouTubeVideo.ThumbnailType
				};

				this.Icon = new BinaryReference
				{
					NamespaceId = identity?.NamespaceId ?? parentIdentity?.NamespaceId,
					Id = "YouTubeIcon.png",
					Type = YouTubeVideo.IconType
				};
			}

			// Updatability depends on the parent channel, whose identity has been set by this
			// point on every path.
			if (YouTube.UpdatableChannels.Contains(this.ParentIdentity.Id))
			{
				this.CanUpdate = true;
			}
		}

		private string GetDescription(XElement videoElement)
		{
			var description = videoElement.Element("snippet").Element("description").Value;

			if (!string.IsNullOrEmpty(description))
			{
				return description;
			}

			return string.Empty;
		}

		/// <summary>
		/// Parses an ISO 8601 duration into whole milliseconds, e.g. PT1M30S gives 90000; a missing
		/// or empty value gives null.
		/// </summary>
		private int? GetDuration(XElement videoElement)
		{
			var duration = videoElement.Element("contentDetails")?.Element("duration")?.Value ?? string.Empty;

			if (!string.IsNullOrEmpty(duration))
			{
				return (int)System.Xml.XmlConvert.ToTimeSpan(duration).TotalMilliseconds;
			}

			return null;
		}

		/// <summary>
		/// A missing or empty likeCount gives null; otherwise the text is parsed with the current
		/// culture.
		/// </summary>
		private double? GetNumberOfLikes(XElement videoElement)
		{
			var numberOfLikes = videoElement.Element("statistics")?.Element("likeCount")?.Value ?? string.Empty;

			if (!string.IsNullOrEmpty(numberOfLikes))
			{
				return double.Parse(numberOfLikes);
			}

			return null;
		}

		/// <summary>
		/// Same pattern as GetNumberOfLikes, reading viewCount.
		/// </summary>
		private double? GetNumberOfPlays(XElement videoElement)
		{
			var numberOfPlays = videoElement.Element("statistics")?.Element("viewCount")?.Value ?? string.Empty;

			if (!string.IsNullOrEmpty(numberOfPlays))
			{
				return double.Parse(numberOfPlays);
			}

			return null;
		}

		/// <summary>
		/// Same pattern, reading commentCount.
		/// </summary>
		private double? GetNumberOfComments(XElement videoElement)
		{
			var numberOfComments = videoElement.Element("statistics")?.Element("commentCount")?.Value ?? string.Empty;

			if (!string.IsNullOrEmpty(numberOfComments))
			{
				return double.Parse(numberOfComments);
			}

			return null;
		}

		/// <summary>
		/// Requests snippet, statistics and contentDetails, then builds the entity with
		/// loadAdditionalInfo set, which triggers the second request for duration and statistics.
		/// The parent is taken from the element's channelId.
		/// </summary>
		public static async Task<IEntity> GetVideo(IEntityIdentity identity, IConnectorContext context = null)
		{
			if (identity == null)
			{
				throw new ArgumentNullException("Identity cannot be null");
			}

			var videoElement = await GetVideoElement(identity.Id, "snippet,statistics,contentDetails", "id,snippet(channelId,publishedAt,channelTitle,title,description,categoryId,tags,thumbnails/high),etag,statistics,contentDetails");

			return new YouTubeVideo(null, identity, null, null, videoElement, true);
		}

		/// <summary>
		/// Returns the video's channel id, reading it from the given element or, when none is
		/// given, fetching only snippet/channelId by id.
		/// </summary>
		private async Task<string> GetParendId(string videoId = null, XElement videoElement = null)
		{
			if (string.IsNullOrWhiteSpace(videoId) && videoElement == null)
			{
				throw new ArgumentNullException("Id or video element must be provided.");
			}

			if (videoElement == null)
			{
				videoElement = await GetVideoElement(videoId, "snippet", "snippet(channelId)");
			}

			return videoElement.Element("snippet").Element("channelId").Value;
		}

		/// <summary>
		/// Calls the videos endpoint with the given parts and field filter and returns the first
		/// items element, looked up under the root and then at top level. No match raises
		/// EntityNotFoundException.
		/// </summary>
		private static async Task<XElement> GetVideoElement(string videoId, string part, string fields)
		{
			var videosElement = await YouTube.GetYouTubeResponse($"videos?id={videoId}&part={part}&fields=items({fields})", "video").ConfigureAwait(false);

			var videoElement = videosElement?.Root?.Element("items") ?? videosElement?.Element("items");

			if (videoElement == null)
			{
				throw new EntityNotFoundException($"Video '{videoId}' not found in YouTube.");
			}

			return videoElement;
		}
	}
}
