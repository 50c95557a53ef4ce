/*
 * Produces the HTML fragments and links used to embed or open Brightcove items, built from
 * Constants.PlayerBaseUri with the configured account id and global player id. GetTemplateFragment
 * handles videos and playlists. It either formats the configured HtmlFragmentTemplate around a
 * player URL or emits a fixed full-size iframe, and both paths use CreateSourceUrl.
 * GetDirectLinkToPublished builds a video link directly but fetches playlists and players through
 * the authenticated shared context first. Identity types without a case yield an empty string.
 */
using Garletor.Connectors.BrightcoveContentService.Utils;
using Garletor.Connectors.Tridion.BrightcoveConnector.Configuration;
using Garletor.Connectors.Tridion.BrightcoveConnector.Data;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.ContentManager.Capabilities;
using Tridion.ConnectorFramework.Contracts.Logging;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Services
{
	public class TemplateService : ITemplateCapability
	{
		private readonly IConnectorLogger logger;
		private readonly IContext context;
		private readonly IBrightcoveConfiguration config;

		public TemplateService(IContext context, IConnectorLogger logger, IBrightcoveConfiguration config)
		{
			this.context = context ?? throw new ArgumentNullException(nameof(context));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
			this.config = config ?? throw new ArgumentNullException(nameof(config));
		}

		/// <inheritdoc/>
		public Task<string> GetTemplateFragment(IEntityIdentity identity, IDictionary<string, string> attributes, IConnectorContext context = null)
		{
			// Stays empty for any other identity type, including BrightcovePlayer.
			var result = string.Empty;

			switch (identity.Type)
			{
				case nameof(BrightcoveVideo):
					//if user did not specify an HtmlFragmentTemplate in the configuration UI, we'll just use the static logic hardcored in the connector
					if (string.IsNullOrWhiteSpace(this.config.HtmlFragmentTemplate))
					{
						result = CreatePlayerIframe(identity, EntityType.Video);
					}
					else
					{
						// The template gets the player URL as its {0} argument. For video 123 and
						// the template <div>{0}</div>, the result is a div wrapping
						// PlayerBaseUri/account/player_default/index.html?videoId=123. Literal
						// braces in the template must be doubled, or string.Format throws
						// FormatException.
						result = string.Format(this.config.HtmlFragmentTemplate, CreateSourceUrl(EntityType.Video, identity.Id));
					}
					break;
				case nameof(BrightcovePlaylist):
					//if user did not specify an HtmlFragmentTemplate in the configuration UI, we'll just use the static logic hardcored in the connector
					if (string.IsNullOrWhiteSpace(this.config.HtmlFragmentTemplate))
					{
						result = CreatePlayerIframe(identity, EntityType.Playlist);
					}
					else
					{
						result = string.Format(this.config.HtmlFragmentTemplate, CreateSourceUrl(EntityType.Playlist, identity.Id));
					}
					break;
			}

			return Task.FromResult(result);
		}

		/// <inheritdoc/>
		public async Task<string> GetDirectLinkToPublished(IEntityIdentity identity, IDictionary<string, string> attributes, IConnectorContext context = null)
		{
			var result = string.Empty;
			switch (identity.Type)
			{
				case nameof(BrightcoveVideo):
					// Video links need no lookup: the base URI, the account id, then the global
					// player id with _default, and the video id as a query parameter.
					result = Constants.PlayerBaseUri + "/" + this.config.AccountId + "/" + this.config.GlobalPlayerId + "_default/index.html?videoId=" + identity.Id;
					break;
				case nameof(BrightcovePlaylist):

					//playlist with videos
					await this.context.EnsureAuthentication().ConfigureAwait(false);
					// The as cast leaves playlist null when the fetched entity is not a
					// BrightcovePlaylist, which then takes the no-videos branch below.
					var playlist = await this.context.GetFile(identity).ConfigureAwait(false) as BrightcovePlaylist;
					// Only a playlist with at least one video id gets the playlistId parameter; a
					// null playlist or a null or empty video list falls back to the plain player
					// page.
					if (playlist != null && playlist.VideoIds != null && playlist.VideoIds.Count > 0)
					{
						result = Constants.PlayerBaseUri + "/" + this.config.AccountId + "/" + this.config.GlobalPlayerId + "_default/index.html?playlistId=" + identity.Id;
					}
					else//empty playlist goes to default bc for some reason playlist parameter will not work for empty playlists
					{
						result = Constants.PlayerBaseUri + "/" + this.config.AccountId + "/" + this.config.GlobalPlayerId + "_default/index.html";
					}	
					break;
				case nameof(BrightcovePlayer):
					//get the player url that was received from Brightcove Tool REST API
					await this.context.EnsureAuthentication().ConfigureAwait(false);
					var player = await this.context.GetFile(identity).ConfigureAwait(false) as BrightcovePlayer;
					// A missing or non-player entity leaves the link empty.
					if (player != null)
					{
						result = player.Url;
					}

					break;
			}

			return await Task.FromResult(result).ConfigureAwait(false);
		}

		/// <summary>
		/// Wraps the CreateSourceUrl result in an iframe that allows fullscreen and encrypted media
		/// and is absolutely positioned to fill its nearest positioned ancestor.
		/// </summary>
		private string CreatePlayerIframe(IEntityIdentity identity, EntityType type)
		{
			var result = new StringBuilder();

			result.Append("<iframe src=\"");
			result.Append(CreateSourceUrl(type, identity.Id) ?? "");
			result.Append("\"");

			result.Append(" allowfullscreen=\"\" allow=\"encrypted-media\" style=\"position: absolute; top: 0px; right: 0px; bottom: 0px; left: 0px; width: 100%; height: 100%;\"");
			result.Append(">");

			result.Append("</iframe>");

			return result.ToString();
		}

		/// <summary>
		/// Builds a video-js element tagged with the account and player ids, followed by a script
		/// tag that loads that player's index.min.js.
		/// </summary>
		private string CreateJsContainer(IEntityIdentity identity, EntityType type)
		{
			var result = new StringBuilder();

			result.Append("<video-js data-account=\"" + this.config.AccountId + "\"");

			result.Append(" data-player=\"" + this.config.GlobalPlayerId + "\"");

			result.Append(" data-embed=\"default\"");

			result.Append(" controls");

			switch (identity.Type)
			{
				case nameof(BrightcovePlaylist):
					result.Append("data-video-id=\"" + identity.Id + "\"");
					result.Append("data-playlist-id=\"\"");
					break;
				case nameof(BrightcoveVideo):
					result.Append("data-video-id=\"\"");
					result.Append("data-playlist-id=\"" + identity.Id + "\"");
					break;
			}

			result.Append("data-application-id=\"\"");
			result.Append(" class=\"vjs-fluid\"");
			result.Append(">");

			result.Append("</video-js>");
			result.Append("<script src=\"https://players.brightcove.net/" + this.config.AccountId + "/" + this.config.GlobalPlayerId + "_default/index.min.js\"></script>");

			return result.ToString();
		}

		/// <summary>
		/// Types other than Video and Playlist give an empty string, not null, so the ?? fallback
		/// in CreatePlayerIframe does not take effect for them.
		/// </summary>
		private string CreateSourceUrl(EntityType type, string itemId)
		{
			var result = string.Empty;
			switch(type)
			{
				case EntityType.Playlist:
					result = Constants.PlayerBaseUri + "/" + this.config.AccountId + "/" + this.config.GlobalPlayerId + "_default/index.html?playlistId=" + itemId;
					break;
				case EntityType.Video:
					result = Constants.PlayerBaseUri + "/" + this.config.AccountId + "/" + this.config.GlobalPlayerId + "_default/index.html?videoId=" + itemId;
					break;
			}
			return result;
		}

		
	}
}
