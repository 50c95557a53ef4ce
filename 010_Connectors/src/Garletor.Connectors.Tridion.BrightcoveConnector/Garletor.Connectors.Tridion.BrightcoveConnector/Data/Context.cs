/*
 * Presents a Brightcove account to the Tridion connector framework's IContext contract as a
 * browsable tree. Three fixed virtual folders, Players, Media and Playlists, are built locally and
 * never fetched. Requests under them, or under a Brightcove media folder, become
 * IBrightcoveContentService calls scoped by the configured account id, and Mapper turns the
 * results into entities. Every service call reads the token held in one shared
 * AuthenticationEntity, which EnsureAuthentication replaces when the service no longer accepts it.
 * Each public method wraps any failure in a SystemException with its own message and the original
 * exception as the inner exception.
 */
using Garletor.Connectors.BrightcoveContentService;
using Garletor.Connectors.BrightcoveContentService.Contracts;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.Tridion.BrightcoveConnector.Configuration;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Logging;
using static Tridion.ConnectorFramework.Connector.SDK.EntityBase;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Data
{
    /// <summary>
    /// Holds one service client and one token for its whole lifetime, so all calls made through an
    /// instance share the same authentication state.
    /// </summary>
    public class Context : IContext
    {
        /// <summary>
        /// Created once in the constructor from the settings built by CreateAuthEntity; every
        /// Brightcove request goes through it.
        /// </summary>
        private readonly IBrightcoveContentService contentService;
        private readonly IBrightcoveConfiguration config;
        private readonly IConnectorLogger logger;

        /// <summary>
        /// The reference is read-only, but EnsureAuthentication reassigns its Token. It starts as
        /// an empty OAuthToken from CreateAuthEntity and is passed as it stands to every service
        /// call.
        /// </summary>
        private AuthenticationEntity AuthenticationEntity { get; }

        /// <exception cref="ArgumentNullException">
        /// configuration
        /// or
        /// logger
        /// </exception>
        public Context(IBrightcoveConfiguration configuration, IConnectorLogger logger)
        {
            // Both arguments are checked before CreateAuthEntity reads the configuration, so a
            // null configuration fails here with ArgumentNullException rather than inside the
            // copy.
            config = configuration ?? throw new ArgumentNullException(nameof(configuration));
            this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
            AuthenticationEntity = CreateAuthEntity(configuration);
            // The service receives the configuration object that CreateAuthEntity stored, cast to
            // ConfigurationItem; an as cast yields null instead of throwing when the runtime type
            // does not match.
            contentService = new BrightcoveContentService.BrightcoveContentService((AuthenticationEntity.Configuration as BrightcoveContentService.Utils.BrightcoveConfiguration)as ConfigurationItem);
        }

        /// <summary>
        /// Asks the service whether the current token is still accepted and requests a new one only
        /// when that check returns false. With a still-accepted token, each call costs a single
        /// round trip. A new token is stored on the shared AuthenticationEntity and is used by all
        /// later calls on this instance.
        /// </summary>
        public async Task EnsureAuthentication(CancellationToken cancellationToken = default)
        {
            try
            {
                if (await contentService.IsAuthenticated(AuthenticationEntity.Token, cancellationToken).ConfigureAwait(false))
                {
                    return;
                }
                var token = await contentService.Authenticate(cancellationToken).ConfigureAwait(false);
                AuthenticationEntity.Token = token;
            }
            catch (Exception ex)
            {
                // Any exception, including an OperationCanceledException from the token, reaches
                // the caller as a SystemException with the original as InnerException.
                throw new SystemException("Authentication failed.", ex);
            }
        }
        /// <summary>
        /// Get directory content
        /// </summary>
        /// <param name="parentIdentity">Folder Content parent Identity</param>
        /// <param name="cancellationToken">Thread cancellation</param>
        public Task<IList<IEntity>> GetRootContent(IEntityIdentity parentIdentity, CancellationToken cancellationToken = default)
        {
            try
            {
                // The three root folders are built in memory with no service call, in the order
                // Players, Media, Playlists, and each is parented to the identity passed in.
                var rootEntities = new List<IEntity>();
                rootEntities.Add(CreateRootBrightcoveFolder("Players", parentIdentity));
                rootEntities.Add(CreateRootBrightcoveFolder("Media", parentIdentity));
                rootEntities.Add(CreateRootBrightcoveFolder("Playlists", parentIdentity));
                // Returned as an already completed task because nothing here awaits.
                return Task.FromResult(rootEntities as IList<IEntity>);
            }
            catch (Exception ex)
            {
                throw new SystemException("GetRootContent failed.", ex);
            }
        }
        public async Task<IEntity> GetFolderInfo(IEntityIdentity identity, CancellationToken cancellation = default)
        {
            try
            {
                // The fixed folder names are matched by Id and recreated with a root identity
                // built from the request's namespace and locale, so their parent is the root
                // entity for that namespace and locale.
                switch (identity.Id)
                {
                    case "Players":
                        return CreateRootBrightcoveFolder("Players", RootEntity.CreateRootEntityIdentity(identity.NamespaceId, identity.LocaleId));
                    case "Media":
                        return CreateRootBrightcoveFolder("Media", RootEntity.CreateRootEntityIdentity(identity.NamespaceId, identity.LocaleId));
                    case "Playlists":
                        return CreateRootBrightcoveFolder("Playlists", RootEntity.CreateRootEntityIdentity(identity.NamespaceId, identity.LocaleId));
                    default:
                        // Any other id is taken as a Brightcove folder id and looked up within the
                        // configured account; only this branch passes the cancellation token on.
                        var folderIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
                        return Mapper.MapBrightcoveFolder(await contentService.GetFolder(AuthenticationEntity.Token, folderIdentity, cancellation).ConfigureAwait(false), identity);
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Get Folder info failed.", ex);
            }
        }

        public async Task<List<IEntity>> GetFolderContent(IEntityIdentity identity, CancellationToken cancellation = default)
        {
            try
            {

                // Routes by folder id: the three fixed names list players, media or playlists, and
                // any other id is treated as a Brightcove folder whose videos are listed. The
                // cancellation token is not passed to these helpers.
                switch (identity.Id)
                {
                    case "Players":
                        var playerContentList = await GetPlayers(identity).ConfigureAwait(false);
                        return playerContentList;
                    case "Media":
                        var mediaContentList = new List<IEntity>();
                        // Media folders are added before the videos that sit in no folder, so the
                        // listing shows folders first.
                        mediaContentList.AddRange(await GetMediaFolders(identity).ConfigureAwait(false));
                        mediaContentList.AddRange(await GetVideosWithoutFolder(identity).ConfigureAwait(false));
                        return mediaContentList;
                    case "Playlists":
                        return await GetPlaylists(identity).ConfigureAwait(false);
                    default:
                        var videosContentList = await GetVideosFromFolder(identity).ConfigureAwait(false);
                        return videosContentList;
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Get Folder content failed.", ex);
            }
        }
        public async Task<IEntity> GetFile(IEntityIdentity identity, CancellationToken cancellation = default)
        {
            try
            {
                // Unlike the folder methods, this switches on identity.Type, so the Id is looked
                // up as a player, video or playlist id within the account.
                switch (identity.Type)
                {
                    case "BrightcovePlayer":
                        var playerIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
                        var player = Mapper.MapBrightcovePlayer(await contentService.GetPlayer(AuthenticationEntity.Token, playerIdentity, cancellation).ConfigureAwait(false), identity, config);
                        return player;
                    case "BrightcoveVideo":
                        var videoIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
                        var video = Mapper.MapBrightcoveVideo(await contentService.GetVideo(AuthenticationEntity.Token, videoIdentity, cancellation).ConfigureAwait(false), identity, config);
                        return video;
                    case "BrightcovePlaylist":
                        var playlistIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
                        var playlist = Mapper.MapBrightcovePlaylist(await contentService.GetPlaylist(AuthenticationEntity.Token, playlistIdentity, cancellation).ConfigureAwait(false), identity);
                        return playlist;
                    default:
                        // Unrecognized types, including BrightcoveFolder, produce null rather than
                        // an exception.
                        return null;
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Get Item failed.", ex);
            }
        }
        /// <summary>
        /// Searches by filter.SearchText and maps each hit with filter.Context as its parent
        /// identity, so results appear as children of the folder being searched.
        /// </summary>
        public async Task<List<IEntity>> SearchEntities(IEntityFilter filter, CancellationToken cancellationToken = default)
        {
            try
            {
                // No Id is set, so every search is scoped only by the account id; the folder in
                // filter.Context selects which kinds are searched, not where.
                var contentIdentity = new ContentIdentity { ParentId = config.AccountId };
                var mediaContentList = new List<IEntity>();

                // Example: a Context id of root runs a playlist search and then a video search,
                // and returns playlists followed by videos.
                switch (filter.Context.Id)
                {
                    case "Media":
                        foreach (var item in await contentService.SearchVideos(AuthenticationEntity.Token, contentIdentity, filter.SearchText, cancellationToken).ConfigureAwait(false))
                        {
                            mediaContentList.Add(Mapper.MapBrightcoveVideo(item, filter.Context, config));
                        }
                        return mediaContentList;
                    case "Playlists":
                        foreach (var item in await contentService.SearchPlaylists(AuthenticationEntity.Token, contentIdentity, filter.SearchText, cancellationToken).ConfigureAwait(false))
                        {
                            mediaContentList.Add(Mapper.MapBrightcovePlaylist(item, filter.Context));
                        }
                        return mediaContentList;
                    case "Players":
                        // Players are not searched; the empty list goes back without any service
                        // call.
                        return mediaContentList;
                    case "root":
                        foreach (var item in await contentService.SearchPlaylists(AuthenticationEntity.Token, contentIdentity, filter.SearchText, cancellationToken).ConfigureAwait(false))
                        {
                            mediaContentList.Add(Mapper.MapBrightcovePlaylist(item, filter.Context));
                        }
                        foreach (var item in await contentService.SearchVideos(AuthenticationEntity.Token, contentIdentity, filter.SearchText, cancellationToken).ConfigureAwait(false))
                        {
                            mediaContentList.Add(Mapper.MapBrightcoveVideo(item, filter.Context, config));
                        }
                        return mediaContentList;
                    // Any other context id, such as a Brightcove media folder, runs the same
                    // account-wide video search as Media.
                    default:
                        foreach (var item in await contentService.SearchVideos(AuthenticationEntity.Token, contentIdentity, filter.SearchText, cancellationToken).ConfigureAwait(false))
                        {
                            mediaContentList.Add(Mapper.MapBrightcoveVideo(item, filter.Context, config));
                        }
                        return mediaContentList;
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Search Entities failed.", ex);
            }
        }

        /// <summary>
        /// Produces a stream for an item; only video thumbnails are actually fetched from
        /// Brightcove.
        /// </summary>
        public async Task<Stream> Download(IEntityIdentity identity, DownloadContextType type, CancellationToken cancellationToken = default)
        {
            try
            {
                // The identity is always treated as a video id, and the video is fetched before
                // the type is checked, so a failed video lookup fails the call even when no
                // thumbnail is asked for.
                var contentIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
                Stream downloadStream = new MemoryStream();
                var video = await contentService.GetVideo(AuthenticationEntity.Token, contentIdentity, cancellationToken).ConfigureAwait(false);
                switch (type)
                {
                    // The thumbnail's source address is put in Path and the service downloads it;
                    // the stream it returns replaces the empty one.
                    case DownloadContextType.Thumbnail:
                        contentIdentity.Path = video.Images.Thumbnail.Src;
                        downloadStream = await contentService.Download(AuthenticationEntity.Token, contentIdentity, cancellationToken).ConfigureAwait(false);
                        return downloadStream;
                    // Every other DownloadContextType returns the empty MemoryStream created
                    // above, positioned at zero.
                    default:
                        return downloadStream;
                }
            }
            catch (Exception ex)
            {
                throw new SystemException("Get Item failed.", ex);
            }
        }

        /// <summary>
        /// Lists the account's playlists. The Id placed in the request is the fixed folder name
        /// passed in, and each playlist is mapped with that folder as its parent.
        /// </summary>
        private async Task<List<IEntity>> GetPlaylists(IEntityIdentity identity)
        {
            var playlistContentList = new List<IEntity>();
            var folderIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
            foreach (var item in await contentService.GetPlaylists(AuthenticationEntity.Token, folderIdentity).ConfigureAwait(false))
            {
                playlistContentList.Add(Mapper.MapBrightcovePlaylist(item, identity));
            }
            return playlistContentList;
        }
        /// <summary>
        /// Lists the videos of one Brightcove folder, using the folder id from the requested
        /// identity.
        /// </summary>
        private async Task<List<IEntity>> GetVideosFromFolder(IEntityIdentity identity)
        {
            var videosContentList = new List<IEntity>();
            var folderIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
            foreach (var item in await contentService.GetVideosFromFolder(AuthenticationEntity.Token, folderIdentity).ConfigureAwait(false))
            {
                videosContentList.Add(Mapper.MapBrightcoveVideo(item, identity, config));
            }
            return videosContentList;
        }
        private async Task<List<IEntity>> GetVideosWithoutFolder(IEntityIdentity identity)
        {
            var videosContentList = new List<IEntity>();
            var folderIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
            // The service returns videos, and this keeps only those whose FolderId is null; videos
            // inside a folder appear instead through GetVideosFromFolder when that folder is
            // opened.
            foreach (var item in (await contentService.GetVideos(AuthenticationEntity.Token, folderIdentity).ConfigureAwait(false)).Where(x => x.FolderId == null))
            {
                videosContentList.Add(Mapper.MapBrightcoveVideo(item, identity, config));
            }
            return videosContentList;
        }
        /// <summary>
        /// Lists the account's media folders, each mapped with the requested Media identity as its
        /// parent so they show under it.
        /// </summary>
        private async Task<List<IEntity>> GetMediaFolders(IEntityIdentity identity)
        {
            var folderContentList = new List<IEntity>();
            var folderIdentity = new ContentIdentity { Id = identity.Id, ParentId = config.AccountId };
            foreach (var folder in await contentService.GetFolders(AuthenticationEntity.Token, folderIdentity).ConfigureAwait(false))
            {
                folderContentList.Add(Mapper.MapBrightcoveFolder(folder, identity));
            }
            return folderContentList;
        }
        private async Task<List<IEntity>> GetPlayers(IEntityIdentity identity)
        {
            var playerContentList = new List<IEntity>();
            var contentIdentity = new ContentIdentity { ParentId = config.AccountId };
            // Players arrive wrapped in a response whose Items holds the list; the request carries
            // only the account, with no Id.
            foreach (var player in (await contentService.GetPlayers(AuthenticationEntity.Token, contentIdentity).ConfigureAwait(false)).Items)
            {
                playerContentList.Add(Mapper.MapBrightcovePlayer(player, identity, config));
            }
            return playerContentList;
        }
        /// <summary>
        /// Builds one fixed folder entity whose Id and Title are both idName and whose namespace
        /// and locale come from the parent identity.
        /// </summary>
        private BrightcoveFolder CreateRootBrightcoveFolder(string idName, IEntityIdentity parentIdentity)
        {
            var entity = new BrightcoveFolder(new EntityIdentity(idName, StructureType.Folder)
            {
                NamespaceId = parentIdentity.NamespaceId,
                LocaleId = parentIdentity.LocaleId,
                Type = "BrightcoveFolder"
            }, parentIdentity)
            { Title = idName };
            // Known names get their matching icon reference in the same namespace; any other name
            // leaves Icon unset.
            switch (idName)
            {
                case "Players":
                    entity.Icon = new BinaryReference()
                    {
                        NamespaceId = entity.Identity.NamespaceId,
                        Id = "player.png",
                        Type = "Icon"
                    };
                    break;
                case "Media":
                    entity.Icon = new BinaryReference()
                    {
                        NamespaceId = entity.Identity.NamespaceId,
                        Id = "media.png",
                        Type = "Icon"
                    };
                    break;
                case "Playlists":
                    entity.Icon = new BinaryReference()
                    {
                        NamespaceId = entity.Identity.NamespaceId,
                        Id = "playlist.png",
                        Type = "Icon"
                    };
                    break;
                default: break;
            }
            return entity;
        }
        /// <summary>
        /// Copies the connector settings into the service's own configuration type and pairs it
        /// with a new, empty OAuthToken, so a real token is held only after EnsureAuthentication
        /// has replaced it.
        /// </summary>
        private static AuthenticationEntity CreateAuthEntity(IBrightcoveConfiguration configuration)
        {
            var config = new BrightcoveContentService.Utils.BrightcoveConfiguration
            {
                AccountId = configuration.AccountId,
                GlobalPlayerId = configuration.GlobalPlayerId,
                PageSize = configuration.PageSize
            };
            config.ClientId = configuration.ClientId;
            config.ClientSecret = configuration.ClientSecret;
            return new AuthenticationEntity
            {
                Configuration = config,
                Token = new OAuthToken()
            };
        }
    }
}
