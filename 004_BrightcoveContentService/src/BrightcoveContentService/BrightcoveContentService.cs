/*
 * Exposes video, folder, playlist and player lookups for an account by building REST URLs from a
 * ContentIdentity and passing them, with the token's AccessToken, to the client service, then
 * deserializing the returned JSON. Callers first obtain a token from Authenticate and pass it to
 * every other call; each call rejects a token whose IsValid returns false before any request is
 * made. These checks run outside the try blocks, so they surface with their own message, while
 * every failure inside a try, whether an HTTP error, bad JSON or cancellation, is rethrown as
 * ConnectorException with the original as the inner exception.
 */
using Newtonsoft.Json;
using Garletor.Connectors.BrightcoveContentService.Models;
using Garletor.Connectors.BrightcoveContentService.Contracts;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.BrightcoveContentService.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Configuration;

namespace Garletor.Connectors.BrightcoveContentService
{
    public class BrightcoveContentService : IBrightcoveContentService
    {
        /// <summary>
        /// Created by the constructor from the same configuration item; every request in this class
        /// goes through it.
        /// </summary>
        private readonly IBrightcoveClientService clientService;
        /// <summary>
        /// Appended as the limit parameter of the list URLs; it stays 0 when the configuration is
        /// not a BrightcoveConfiguration, and 0 is then sent as limit=0.
        /// </summary>
        private readonly int pageSize;

        /// <summary>
        /// Constructor for the Brightcove Content Service
        /// </summary>
        public BrightcoveContentService(ConfigurationItem configurationItem)
        {
            // The client service constructor throws ArgumentNullException for a null
            // configuration, so a null item fails here before the cast below.
            clientService = new BrightcoveClientService(configurationItem);
            // The as cast yields null for any other ConfigurationItem type, the ?. carries that
            // null through, and ?? turns it into 0.
            pageSize = (configurationItem as BrightcoveConfiguration)?.PageSize ?? 0;
        }

        /// <summary>
        /// Authenticate connections via OAuth2 API using client credentials
        /// </summary>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>The authentication token.</returns>
        public async Task<OAuthToken> Authenticate(CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // Only the grant type goes in the query string; the client credentials travel in
                // the Basic header added by the client service.
                var oAuthUrl = Constants.OauthUri + "?grant_type=" + Constants.OAuthGrantType;
                return await clientService.Authenticate(oAuthUrl, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Wraps every failure from the token request, including a non-success status and
                // cancellation, so callers see a single exception type.
                throw new ConnectorAuthenticationException("Authenticate failed", ex);
            }
        }

        /// <summary>
        /// Check for a valid authentication token.
        /// </summary>
        /// <param name="authToken">OAuth token that was created in the Authenticate call.</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <returns>Returns a boolean value see connector specification for details.</returns>
        public Task<bool> IsAuthenticated(OAuthToken authToken, CancellationToken cancellationToken = default(CancellationToken))
        {
            try
            {
                // The check is synchronous and makes no network call, so the result is wrapped in
                // a completed task.
                return Task.FromResult(authToken.IsValid());
            }
            catch (Exception ex)
            {
                throw new ConnectorAuthenticationException("IsAuthenticated failed.", ex);
            }
        }

        public async Task<List<Video>> GetVideos(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Checked before the try block so this authentication failure is not rewrapped as a
            // ConnectorException below.
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetVideos failed. authToken is not valid.");
            }

            // List calls need ParentId as the account path segment; the ?. makes a null
            // contentIdentity fail this same check, and a null Info result concatenates as an
            // empty string.
            if (string.IsNullOrWhiteSpace(contentIdentity?.ParentId))
            {
                throw new ConnectorException("GetVideos failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Example: ParentId "123" and a page size of 20 give CmsApiBaseUri +
                // "/123/videos?sort=name&limit=20", one page of videos ordered by name.
                var getVideosUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/videos?sort=name&limit=" + pageSize;
                var videosJson = await clientService.Get(getVideosUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var videos = JsonConvert.DeserializeObject<List<Video>>(videosJson);

                return videos;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetVideos failed", ex);
            }
        }

        public async Task<Video> GetVideo(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetVideo failed. authToken is not valid.");
            }

            // Single-item lookups validate Id because it names the item; ParentId still supplies
            // the account segment of the path.
            if (string.IsNullOrWhiteSpace(contentIdentity?.Id))
            {
                throw new ConnectorException("GetVideo failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Example: ParentId "123" and Id "456" give CmsApiBaseUri + "/123/videos/456", and
                // the reply is a single video object rather than a list.
                var getVideoUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/videos/" + contentIdentity.Id;
                var videoJson = await clientService.Get(getVideoUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var video = JsonConvert.DeserializeObject<Video>(videoJson);
                return video;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetVideo failed", ex);
            }
        }

        public async Task<List<Video>> SearchVideos(OAuthToken authToken, ContentIdentity contentIdentity, string searchText, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("SearchVideos failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.ParentId))
            {
                throw new ConnectorException("SearchVideos failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // The search text is placed between double quotes after name:, so "cat" with a
                // page size of 20 yields videos?query=name:"cat"&limit=20.
                var searchVideosUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/videos?query=name:\"" + searchText + "\"&limit=" + pageSize;

                var videosJson = await clientService.Get(searchVideosUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var videos = JsonConvert.DeserializeObject<List<Video>>(videosJson);
                return videos;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("SearchVideos failed", ex);
            }
        }

        public async Task<Players> GetPlayers(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetPlayers failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.ParentId))
            {
                throw new ConnectorException("GetPlayers failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Uses the Players API base instead of the CMS base; its reply is an object
                // holding items and item_count, hence Players rather than a list.
                var getPlayersUrl = Constants.PlayersApiBaseUri + "/" +  contentIdentity.ParentId + "/players";
                var playersJson = await clientService.Get(getPlayersUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var players = JsonConvert.DeserializeObject<Players>(playersJson);
                return players;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetPlayers failed", ex);
            }
        }

        public async Task<Player> GetPlayer(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetPlayer failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.Id))
            {
                throw new ConnectorException("GetPlayer failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Example: ParentId "123" and Id "p1" give PlayersApiBaseUri + "/123/players/p1",
                // deserialized as one Player.
                var getPlayerUrl = Constants.PlayersApiBaseUri + "/" +  contentIdentity.ParentId + "/players/" + contentIdentity.Id;
                var playerJson = await clientService.Get(getPlayerUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var player = JsonConvert.DeserializeObject<Player>(playerJson);
                return player;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetPlayer failed", ex);
            }
        }

        public async Task<Folder> GetFolder(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetFolder failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.Id))
            {
                throw new ConnectorException("GetFolder failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Example: ParentId "123" and Id "789" give CmsApiBaseUri + "/123/folders/789",
                // answered with a single folder object.
                var getFoldersUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/folders/" + contentIdentity.Id;
                var foldersJson = await clientService.Get(getFoldersUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var folder = JsonConvert.DeserializeObject<Folder>(foldersJson);
                return folder;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetFolder failed", ex);
            }
        }


        public async Task<List<Folder>> GetFolders(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetFolders failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.ParentId))
            {
                throw new ConnectorException("GetFolders failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // No limit parameter is added here, unlike the video and playlist lists, so the
                // page size does not apply to folders.
                var getFoldersUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/folders";
                var foldersJson = await clientService.Get(getFoldersUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var folders = JsonConvert.DeserializeObject<List<Folder>>(foldersJson);
                return folders;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetFolders failed", ex);
            }
        }


        public async Task<List<Video>> GetVideosFromFolder(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetVideosFromFolder failed. authToken is not valid.");
            }

            // Id names the folder whose videos are listed, while ParentId supplies the account
            // segment.
            if (string.IsNullOrWhiteSpace(contentIdentity?.Id))
            {
                throw new ConnectorException("GetVideosFromFolder failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Example: ParentId "123", Id "789" and a page size of 20 give CmsApiBaseUri +
                // "/123/folders/789/videos?limit=20".
                var getVideosFromFolderUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/folders/" + contentIdentity.Id + "/videos?limit=" + pageSize;

                var videosJson = await clientService.Get(getVideosFromFolderUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var videos = JsonConvert.DeserializeObject<List<Video>>(videosJson);
                return videos;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetVideosFromFolder failed", ex);
            }
        }


        public async Task<List<Playlist>> SearchPlaylists(OAuthToken authToken, ContentIdentity contentIdentity, string searchText, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                // Messages in this method say SearchPlaylist, singular, which is the text callers
                // will see.
                throw new ConnectorAuthenticationException("SearchPlaylist failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.ParentId))
            {
                throw new ConnectorException("SearchPlaylist failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Playlist search uses the q parameter with the quoted text, so "news" with a page
                // size of 20 yields playlists?q="news"&limit=20.
                var searchPlaylistsUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/playlists?q=\"" + searchText + "\"&limit=" + pageSize;

                var playlistsJson = await clientService.Get(searchPlaylistsUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var playlists = JsonConvert.DeserializeObject<List<Playlist>>(playlistsJson);
                return playlists;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("SearchPlaylist failed", ex);
            }
        }

        public async Task<List<Playlist>> GetPlaylists(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetPlaylists failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.ParentId))
            {
                throw new ConnectorException("GetPlaylists failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Same shape as GetVideos but without a sort parameter, so the service's default
                // order applies.
                var getPlaylistsUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/playlists?limit=" + pageSize;

                var playlistsJson = await clientService.Get(getPlaylistsUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var playlists = JsonConvert.DeserializeObject<List<Playlist>>(playlistsJson);
                return playlists;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetPlaylists failed", ex);
            }
        }

        public async Task<Playlist> GetPlaylist(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("GetPlaylist failed. authToken is not valid.");
            }

            if (string.IsNullOrWhiteSpace(contentIdentity?.Id))
            {
                throw new ConnectorException("GetPlaylist failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Example: ParentId "123" and Id "pl9" give CmsApiBaseUri + "/123/playlists/pl9",
                // deserialized as one Playlist.
                var getPlaylistUrl = Constants.CmsApiBaseUri + "/" + contentIdentity.ParentId + "/playlists/" + contentIdentity.Id;
                var playlistJson = await clientService.Get(getPlaylistUrl, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
                var playlist = JsonConvert.DeserializeObject<Playlist>(playlistJson);
                return playlist;
            }
            catch (Exception ex)
            {
                throw new ConnectorException("GetPlaylist failed", ex);
            }
        }

        public async Task<Stream> Download(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken))
        {
            if (!authToken.IsValid())
            {
                throw new ConnectorAuthenticationException("Download failed. authToken is not valid.");
            }

            // Id must be present for the call to proceed, but the download address itself comes
            // from Path.
            if (string.IsNullOrWhiteSpace(contentIdentity?.Id))
            {
                throw new ConnectorException("Download failed. Id is null or empty. " + contentIdentity?.Info());
            }

            try
            {
                // Path is passed to new Uri inside the client service, so it must be an absolute
                // URL; a relative one throws UriFormatException, which is wrapped below. The
                // returned stream is fully buffered and rewound.
                return await clientService.Download(contentIdentity.Path, authToken.AccessToken, cancellationToken).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                throw new ConnectorException("Download failed", ex);
            }
        }
    }
}
