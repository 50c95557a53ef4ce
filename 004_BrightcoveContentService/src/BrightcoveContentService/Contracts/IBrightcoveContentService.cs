/*
 * Declares the content-level operations of the connector. A caller first calls Authenticate to get
 * an OAuthToken and can check it with IsAuthenticated. It then passes that token, together with a
 * ContentIdentity, to list, fetch, search or download videos, players, folders and playlists.
 * Every call is asynchronous and takes an optional cancellation token, so the token obtained first
 * is the state a caller threads through each later call.
 */
using Garletor.Connectors.BrightcoveContentService.Models;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.ContentService.Contract;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Garletor.Connectors.BrightcoveContentService.Contracts
{
    public interface IBrightcoveContentService
    {
        /// <summary>
        /// Unlike the client-level Authenticate, this takes no URL, so the implementation has to
        /// supply the endpoint itself.
        /// </summary>
        Task<OAuthToken> Authenticate(CancellationToken cancellationToken = default(CancellationToken));

        Task<bool> IsAuthenticated(OAuthToken authToken, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<Video>> GetVideos(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<Video> GetVideo(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<Video>> SearchVideos(OAuthToken authToken, ContentIdentity contentIdentity, string searchText, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Returns a single Players value rather than a List, unlike the other listing calls such
        /// as GetFolders.
        /// </summary>
        Task<Players> GetPlayers(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<Player> GetPlayer(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<Folder> GetFolder(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<Folder>> GetFolders(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<Video>> GetVideosFromFolder(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<Playlist>> SearchPlaylists(OAuthToken authToken, ContentIdentity contentIdentity, string searchText, CancellationToken cancellationToken = default(CancellationToken));

        Task<List<Playlist>> GetPlaylists(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        Task<Playlist> GetPlaylist(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));

        /// <summary>
        /// Yields the content as a Stream rather than a parsed model; the ContentIdentity selects
        /// which item is read.
        /// </summary>
        Task<Stream> Download(OAuthToken authToken, ContentIdentity contentIdentity, CancellationToken cancellationToken = default(CancellationToken));
    }
}
