/*
 * Connects the YouTube Data API to the connector framework as a connector with a root folder and
 * two entity types, users and videos. OnInitialize must run first: it checks the configuration and
 * keeps it, the namespace id and the updatable channels in static members, so that the static
 * entity code can read them without an instance. Start registers the entity types, with the video
 * type served by this class and an update service, and Stop clears them again. GetYouTubeResponse
 * builds each request URL from the kept configuration and returns the JSON answer as XML.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Exception;

namespace YouTubeEclProvider
{
	/// <summary>
	/// The YouTube connector: reads <see cref="IYouTubeConfiguration"/>, answers the YouTube Data API v3 as XML
	/// and offers the video entity (get and update) under the channel folders.
	/// </summary>
	public class YouTube : ConnectorBase, IGetEntityCapability
	{
		/// <summary>
		/// nameof gives the class names, so these keys match the types registered with them in
		/// Start.
		/// </summary>
		public static readonly string UserType = nameof(YouTubeUser);
		public static readonly string VideoType = nameof(YouTubeVideo);
		public static readonly string DefaultBaseUrl = "https://www.googleapis.com/youtube/v3/";

		/// <summary>
		/// A single client serves every request of every instance.
		/// </summary>
		private static readonly HttpClient HttpClient = new HttpClient();
		/// <summary>
		/// Static, so all instances share the configuration from the last OnInitialize; while it is
		/// null, GetYouTubeResponse falls back to the default base address.
		/// </summary>
		private static IYouTubeConfiguration config;

		public static string NameSpaceId { get; private set; }

		/// <summary>
		/// Starts as an empty array and OnInitialize never sets it to null, so readers need no null
		/// check.
		/// </summary>
		public static string[] UpdatableChannels { get; private set; } = new string[0];

		public override string Name => "YouTube";

		protected override Type ConnectorConfigurationType => typeof(IYouTubeConfiguration);

		public override Task<IContainerEntity> GetRoot(string localeId = null)
		{
			return Task.FromResult<IContainerEntity>(new RootContentFolder(NamespaceId, localeId));
		}

		protected override Task OnInitialize()
		{
			// Copied into a static property so that static code such as the entity classes can
			// reach the namespace id.
			NameSpaceId = NamespaceId;
			Logger.LogDebugMessage("Entered: OnInitialize");
			config = this.Configuration as IYouTubeConfiguration;
			// A missing configuration or a blank key stops initialization with an exception.
			if (string.IsNullOrWhiteSpace(config?.ApiKey))
			{
				throw new ConfigurationException("ApiKey is missing from the configuration.");
			}

			UpdatableChannels = config.UpdatableChannels ?? new string[0];
			return Task.CompletedTask;
		}

		public override Task Start()
		{
			Logger.LogDebugMessage("Entered: Start");
			// Users get only metadata; videos also get this class for GetEntity and the update
			// service.
			DefineEntityCapabilityMetadata(UserType, typeof(YouTubeUser));
			DefineEntityCapabilityMetadata(VideoType, typeof(YouTubeVideo), this, new YouTubeUpdateVideoService());
			return Task.CompletedTask;
		}

		public override Task Stop()
		{
			ClearCapabilityMetadata();
			return Task.CompletedTask;
		}

		public Task<IEntity> GetEntity(IEntityIdentity identity, IConnectorContext context = null)
		{
			return YouTubeVideo.GetVideo(identity, context);
		}

		/// <summary>
		/// Calls the YouTube Data API (base address from the configuration's BaseUrl, YouTube's by default) with the
		/// configured key and returns its JSON answer as XML under <paramref name="root"/>.
		/// </summary>
		public static async Task<XDocument> GetYouTubeResponse(string query, string root)
		{
			// All trailing slashes are cut and exactly one is added back, so a BaseUrl ending in
			// "api//" becomes "api/".
			var baseUrl = string.IsNullOrWhiteSpace(config?.BaseUrl) ? DefaultBaseUrl : config.BaseUrl.TrimEnd('/') + "/";
			// The key joins with "&" when the query already has a query string and with "?"
			// otherwise, so "videos?id=x" gives "videos?id=x&key=…".
			var url = baseUrl + query + (query.Contains("?") ? "&" : "?") + "key=" + Uri.EscapeDataString(config?.ApiKey ?? string.Empty);

			using (var response = await HttpClient.GetAsync(url).ConfigureAwait(false))
			{
				// A status outside the success range throws here and yields no XML.
				response.EnsureSuccessStatusCode();
				var json = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
				// The root element wraps the JSON's top-level properties, since an XML document
				// needs a single root.
				return JsonConvert.DeserializeXNode(json, root);
			}
		}
	}
}
