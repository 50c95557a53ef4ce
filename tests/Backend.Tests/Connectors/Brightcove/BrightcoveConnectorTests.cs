/*
 * Tests the Brightcove connector end to end against a local HTTP server loaded with one account's
 * data. BrightcoveFixture starts that server once and points the connector's API address settings
 * at it. Each test then starts a new connector through ConnectorTestHost, using settings from
 * BrightcoveFixture.Configuration, and calls its capabilities by type name as the framework host
 * would. The tests cover root and folder listing, paging, entity reads, search, binary download,
 * templating, authentication and configuration checks, plus direct calls to the mapper and the
 * binary reference encoding. The environment variables are process-wide, so the fixture must exist
 * before any connector starts.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Garletor.Connectors.BrightcoveContentService.Models;
using Garletor.Connectors.Common.Contract.Exception;
using Garletor.Connectors.Tridion.BrightcoveConnector;
using Garletor.Connectors.Tridion.BrightcoveConnector.Entities;
using Garletor.Connectors.Tridion.BrightcoveConnector.Helpers;
using ConnectorHost;
using Servers;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Tridion.ConnectorFramework.Contracts.Content;
using Tridion.ConnectorFramework.Contracts.Connector;
using Tridion.ConnectorFramework.Contracts.ContentManager.Capabilities;
using Tridion.ConnectorFramework.Contracts.Exception;
using Xunit;
using static Backend.Tests.Connectors.ConnectorTestHost;

namespace Backend.Tests.Connectors.Brightcove
{
    /// <summary>One Brightcove API stand-in for the test run, serving Connectors/Brightcove/account.json; the
    /// connector reads its addresses from the BRIGHTCOVE_* settings, pointed here at the stand-in.</summary>
    public sealed class BrightcoveFixture : IDisposable
    {
        /// <summary>
        /// One server for the whole collection; the settings below are built from its BaseUri, so
        /// they are written only after Start.
        /// </summary>
        public BrightcoveServer Server { get; } = new BrightcoveServer();

        /// <summary>
        /// xUnit creates this once for all test classes in the Brightcove collection, so every test
        /// shares one server and the same process-wide environment variables.
        /// </summary>
        public BrightcoveFixture()
        {
            // The account data is looked up under the test assembly's base directory rather than
            // the working directory.
            Server.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Connectors", "Brightcove", "account.json"));
            // The connector reads these variables, so they must be set before the first connector
            // starts; the player base is only compared inside link strings by these tests.
            Environment.SetEnvironmentVariable("BRIGHTCOVE_OAUTH_URI", Server.BaseUri + "/v4/access_token");
            Environment.SetEnvironmentVariable("BRIGHTCOVE_CMS_API_BASE_URI", Server.BaseUri + "/v1/accounts");
            Environment.SetEnvironmentVariable("BRIGHTCOVE_PLAYERS_API_BASE_URI", Server.BaseUri + "/v2/accounts");
            Environment.SetEnvironmentVariable("BRIGHTCOVE_PLAYER_BASE_URI", "http://127.0.0.1/players");
        }

        /// <summary>
        /// Returns a new dictionary on each call, so a test may change one entry, as the
        /// configuration test does. Only the bad-secret, paging and template tests override a
        /// default; AccountId and GlobalPlayerId make up the link in PlayerLink.
        /// </summary>
        public static Dictionary<string, object> Configuration(string secret = "bc-secret", int pageSize = 0, string template = null) => new Dictionary<string, object>
        {
            ["AccountId"] = "1001", ["ClientId"] = "bc-client", ["ClientSecret"] = secret, ["GlobalPlayerId"] = "pl-default",
            ["HtmlFragmentTemplate"] = template, ["PageSize"] = pageSize
        };

        /// <summary>
        /// Stops the server once the last test in the collection has run.
        /// </summary>
        public void Dispose() => Server.Stop();
    }

    /// <summary>
    /// Binds BrightcoveFixture to the collection name; test classes in one collection do not run in
    /// parallel with each other.
    /// </summary>
    [CollectionDefinition("Brightcove")]
    public class BrightcoveCollection : ICollectionFixture<BrightcoveFixture> { }

    [Collection("Brightcove")]
    public class BrightcoveConnectorTests
    {
        /// <summary>
        /// Player base, account id and global player id joined into the link that every video and
        /// playlist link starts from.
        /// </summary>
        private const string PlayerLink = "http://127.0.0.1/players/1001/pl-default_default/index.html";

        /// <summary>
        /// Each call starts a separate connector, so its authentication state begins empty; callers
        /// dispose it to stop it.
        /// </summary>
        private static Task<ConnectorTestHost> Start(string secret = "bc-secret", int pageSize = 0, string template = null)
            => StartAsync<BrightcoveConnector>(BrightcoveFixture.Configuration(secret, pageSize, template));

        /// <summary>
        /// Lists one folder's children through the folder type's capability with default paging;
        /// folderId is either a fixed folder name such as Media or a Brightcove folder id.
        /// </summary>
        private static async Task<List<IEntity>> List(ConnectorTestHost host, string folderId)
        {
            var capability = await host.Capability<IListEntitiesCapability>(nameof(BrightcoveFolder));
            return (await capability.ListEntities(Identity(nameof(BrightcoveFolder), folderId), new PaginationData())).Entities.ToList();
        }

        [Fact]
        public async Task Root_lists_players_media_and_playlists_as_the_folders_their_items_point_back_to()
        {
            // The root is listed with the connector-wide capability, while folders below it use
            // the folder type's capability.
            using (var host = await Start())
            {
                var root = await host.Connector.GetRoot();
                var list = await (await host.Capability<IListEntitiesCapability>()).ListEntities(root.Identity, new PaginationData());
                Assert.Equal(new[] { "Players", "Media", "Playlists" }, list.Entities.Select(e => ((IContent)e).Title));
                Assert.All(list.Entities, e => Assert.Equal(root.Identity, e.ParentIdentity));

                // a root folder has one identity: the one its items name as their parent
                var media = list.Entities.ElementAt(1).Identity;
                // A video with no Brightcove folder is listed under Media, and its parent must
                // equal the identity the root listing returned for Media.
                var unfiled = (await List(host, "Media")).OfType<BrightcoveVideo>().First();
                Assert.Equal(media, unfiled.ParentIdentity);
                var playlists = list.Entities.ElementAt(2).Identity;
                Assert.Equal(playlists, (await List(host, "Playlists")).First().ParentIdentity);
            }
        }

        [Fact]
        public async Task Start_registers_the_capabilities_and_entity_schemas_and_Stop_clears_them()
        {
            // Not in a using block, because the last assertions check that Dispose, which stops
            // the connector, emptied the metadata and capabilities.
            var host = await Start();
            // The connector-wide entry is the one metadata item not tied to an entity type; names
            // are sorted so the check ignores registration order.
            var wide = host.Connector.CapabilityMetadata.First(m => !(m is IEntityCapabilityMetadata));
            Assert.Equal(new[] { "DownloadBinary", "ListEntities", "QueryEntities", "Template" }, wide.Capabilities.Select(c => c.Name).OrderBy(n => n));
            // Metadata uses lower-case type names, while GetCapability below is given the class
            // name.
            var video = host.Connector.CapabilityMetadata.OfType<IEntityCapabilityMetadata>().Single(m => m.Type == "brightcovevideo");
            Assert.False(video.EntitySchema.IsContainer);
            Assert.Contains(video.EntitySchema.Fields, f => f.Name == "VideoId" && f.Description == "Video Id");
            Assert.True(host.Connector.CapabilityMetadata.OfType<IEntityCapabilityMetadata>().Single(m => m.Type == "brightcovefolder").EntitySchema.IsContainer);
            Assert.NotNull(await host.Connector.GetCapability<IGetEntityCapability>("BrightcovePlaylist"));
            // Videos are leaves, so no list capability is registered for them.
            Assert.Null(await host.Connector.GetCapability<IListEntitiesCapability>(nameof(BrightcoveVideo)));
            host.Dispose();
            Assert.Empty(host.Connector.CapabilityMetadata);
            Assert.Null(await host.Connector.GetCapability<IListEntitiesCapability>());
        }

        [Fact]
        public async Task List_folder_gives_media_folders_and_unfiled_videos_and_a_folders_videos()
        {
            using (var host = await Start())
            {
                // Media gives the Brightcove folders first, then the videos that have no folder.
                var media = await List(host, "Media");
                Assert.Equal(new[] { "Campaigns", "Tutorials", "Behind the scenes", "Spring recap" }, media.Select(e => ((IContent)e).Title));
                // A Brightcove folder lists its own videos, checked in the order given, v2 before
                // v1.
                Assert.Equal(new[] { "v2", "v1" }, (await List(host, "f-campaigns")).Select(e => e.Identity.Id));
                Assert.Equal(new[] { "pl-default", "pl-sidebar" }, (await List(host, "Players")).Select(e => e.Identity.Id));
                Assert.Equal(new[] { "p2", "p1" }, (await List(host, "Playlists")).Select(e => e.Identity.Id));

                // A folder can also be fetched on its own by its Brightcove folder id.
                var folder = await (await host.Capability<IGetEntityCapability>(nameof(BrightcoveFolder))).GetEntity(Identity(nameof(BrightcoveFolder), "f-tutorials"));
                Assert.Equal("Tutorials", ((BrightcoveFolder)folder).Title);
            }
        }

        [Fact]
        public async Task PageSize_is_the_number_of_items_a_list_asks_for()
        {
            // The Playlists folder holds two playlists in the listing test; with PageSize 1 only
            // one comes back.
            using (var host = await Start(pageSize: 1))
            {
                Assert.Single(await List(host, "Playlists"));
            }
        }

        [Fact]
        public async Task Get_file_gives_video_player_and_playlist()
        {
            using (var host = await Start())
            {
                // A video read maps its folder as parent, tags, creator, dates, geo settings as
                // JSON text, a state icon and a thumbnail reference.
                var video = (BrightcoveVideo)await (await host.Capability<IGetEntityCapability>(nameof(BrightcoveVideo))).GetEntity(Identity(nameof(BrightcoveVideo), "v1"));
                Assert.Equal("Spring launch", video.Title);
                Assert.Equal("f-campaigns", video.ParentIdentity.Id);
                Assert.Equal(new[] { "spring", "launch" }, video.Tags);
                Assert.Equal("editor@example.org", video.CreatedByUser.Email);
                // Both sides are compared in UTC, so the check holds whatever the machine's time
                // zone.
                Assert.Equal(new DateTime(2023, 3, 2, 12, 45, 10, DateTimeKind.Utc), DateTime.Parse(video.PublishedAt).ToUniversalTime());
                Assert.Equal(new DateTime(2023, 3, 2, 11, 30, 0, DateTimeKind.Utc), DateTime.Parse(video.UpdatedAt).ToUniversalTime());
                Assert.Contains("\"restricted\":true", video.Geo);
                Assert.Equal("video-active.png", video.Icon.Id);
                // The thumbnail's Type is an encoded reference naming the binary kind and content
                // type that DownloadBinary later expects.
                var thumbnail = Helper.DecodeBinaryReference(video.Thumbnail.Type);
                Assert.Equal(("Thumbnail", "image/png"), (thumbnail.EntityType, thumbnail.ContentType));

                var player = (BrightcovePlayer)await (await host.Capability<IGetEntityCapability>(nameof(BrightcovePlayer))).GetEntity(Identity(nameof(BrightcovePlayer), "pl-sidebar"));
                // EmbedCount is a string, and players are parented under the Players folder.
                Assert.Equal(("Sidebar player", "0", "Players"), (player.Name, player.EmbedCount, player.ParentIdentity.Id));
                var playlist = (BrightcovePlaylist)await (await host.Capability<IGetEntityCapability>(nameof(BrightcovePlaylist))).GetEntity(Identity(nameof(BrightcovePlaylist), "p1"));
                Assert.Equal(new[] { "v1", "v5" }, playlist.VideoIds);
                Assert.True(playlist.Favorite);
            }
        }

        /// <summary>
        /// Each case gives a search context and the expected titles joined by '|', so an empty
        /// string means nothing was found. Root finds playlists and videos, Media only videos,
        /// Playlists only the playlist, and Players nothing.
        /// </summary>
        [Theory]
        [InlineData("root", "root", "Spring picks|Spring recap|Spring launch")]
        [InlineData(nameof(BrightcoveFolder), "Media", "Spring recap|Spring launch")]
        [InlineData(nameof(BrightcoveFolder), "Playlists", "Spring picks")]
        [InlineData(nameof(BrightcoveFolder), "Players", "")]
        public async Task Search_finds_videos_and_playlists_by_name_within_the_context(string type, string id, string titles)
        {
            using (var host = await Start())
            {
                var filter = new EntityFilter { SearchText = "spring", Context = Identity(type, id) };
                var found = await (await host.Capability<IQueryEntitiesCapability>()).QueryEntities(filter, new PaginationData());
                Assert.Equal(titles, string.Join("|", found.Entities.Select(e => ((IContent)e).Title)));
            }
        }

        [Fact]
        public async Task Download_gives_the_thumbnail_resized_by_the_host_and_the_local_icon()
        {
            using (var host = await Start())
            {
                var download = await host.Capability<IDownloadBinaryCapability>();
                // The thumbnail is addressed by the video id plus an encoded type naming the
                // thumbnail kind and its content type.
                var reference = new BinaryReference { NamespaceId = NamespaceId, Id = "v1", Type = Helper.EncodeBinaryReference(new BinaryReferenceInfo { EntityType = "Thumbnail", ContentType = "image/png" }) };

                // the first call of a fresh connector: it authenticates itself
                var thumbnail = await download.DownloadBinary(reference, new MultimediaDownloadOptions { MaxWidth = 32, MaxHeight = 32 });
                Assert.Equal("image/png", thumbnail.ContentType);
                using (var image = Image.FromStream(thumbnail.Stream))
                {
                    // A 64x36 image fitted into 32x32 keeps its ratio: the scale is 32/64 = 0.5,
                    // so the height 36 becomes 18.
                    Assert.Equal(new Size(32, 18), image.Size);
                }
                // Without download options the image comes back at full size.
                using (var original = Image.FromStream((await download.DownloadBinary(reference)).Stream))
                {
                    Assert.Equal(new Size(64, 36), original.Size);
                }

                // An Icon reference is served from the connector's own icons by file name.
                var icon = await download.DownloadBinary(new BinaryReference { NamespaceId = NamespaceId, Id = "player.png", Type = "Icon" }, new MultimediaDownloadOptions { MaxWidth = 20, MaxHeight = 20 });
                using (var image = Image.FromStream(icon.Stream))
                {
                    // Unlike the thumbnail, the icon comes back at 32x32 despite the 20x20
                    // maximum.
                    Assert.Equal(new Size(32, 32), image.Size);
                }
                // An empty id yields no bytes; ReadAll also turns a null stream into an empty
                // array, so either outcome passes.
                Assert.Empty(await ReadAll((await download.DownloadBinary(new BinaryReference { Id = "" })).Stream));
                // A known video asked for an unsupported binary kind fails with
                // DownloadBinaryException.
                await Assert.ThrowsAsync<DownloadBinaryException>(() => download.DownloadBinary(new BinaryReference { Id = "v1", Type = Helper.EncodeBinaryReference(new BinaryReferenceInfo { EntityType = "Poster" }) }));
            }
        }

        /// <summary>
        /// Copies the whole stream into memory; a null stream gives an empty array instead of
        /// throwing.
        /// </summary>
        private static async Task<byte[]> ReadAll(Stream stream)
        {
            var memory = new MemoryStream();
            if (stream != null) await stream.CopyToAsync(memory);
            return memory.ToArray();
        }

        [Fact]
        public async Task Template_gives_embed_code_and_published_links()
        {
            using (var host = await Start())
            {
                var template = await host.Capability<ITemplateCapability>();
                var none = new Dictionary<string, string>();
                // the first calls of a fresh connector: the playlist and player links fetch the item after authenticating
                Assert.Equal(PlayerLink + "?playlistId=p1", await template.GetDirectLinkToPublished(Identity(nameof(BrightcovePlaylist), "p1"), none));
                // Playlist p2 gives the bare player link, with no playlist query.
                Assert.Equal(PlayerLink, await template.GetDirectLinkToPublished(Identity(nameof(BrightcovePlaylist), "p2"), none));
                // A player's link is built from that player's own id, not the global player.
                Assert.Equal("http://127.0.0.1/1001/pl-sidebar_default/index.html", await template.GetDirectLinkToPublished(Identity(nameof(BrightcovePlayer), "pl-sidebar"), none));
                // A video link is the global player link with a videoId query.
                Assert.Equal(PlayerLink + "?videoId=v3", await template.GetDirectLinkToPublished(Identity(nameof(BrightcoveVideo), "v3"), none));

                var fragment = await template.GetTemplateFragment(Identity(nameof(BrightcoveVideo), "v3"), none);
                // With no HtmlFragmentTemplate set, the fragment is an iframe whose src is the
                // video's link.
                Assert.StartsWith("<iframe src=\"" + PlayerLink + "?videoId=v3\"", fragment);
            }
            // A second connector with a custom template, whose {0} is replaced by the item's link.
            using (var host = await Start(template: "<div data-src=\"{0}\"></div>"))
            {
                var fragment = await (await host.Capability<ITemplateCapability>()).GetTemplateFragment(Identity(nameof(BrightcovePlaylist), "p1"), new Dictionary<string, string>());
                Assert.Equal("<div data-src=\"" + PlayerLink + "?playlistId=p1\"></div>", fragment);
            }
        }

        [Fact]
        public async Task Authentication_is_refused_on_a_bad_secret_and_the_configuration_is_checked_at_start()
        {
            // A wrong secret does not stop Start; the refusal appears on the first call that needs
            // a token, wrapped in a SystemException.
            using (var host = await Start(secret: "wrong"))
            {
                var error = await Assert.ThrowsAsync<System.SystemException>(() => List(host, "Media"));
                Assert.IsType<ConnectorAuthenticationException>(error.InnerException);
            }
            // A blank GlobalPlayerId fails at start, before any API call is made.
            var missing = BrightcoveFixture.Configuration();
            missing["GlobalPlayerId"] = " ";
            await Assert.ThrowsAsync<ConfigurationException>(() => StartAsync<BrightcoveConnector>(missing));
        }

        /// <summary>
        /// Completed ACTIVE videos get the active icon, completed INACTIVE videos the inactive
        /// icon, and incomplete videos the other icon. A null FolderId files the video under Media
        /// instead of under its folder.
        /// </summary>
        [Theory]
        [InlineData(true, "ACTIVE", "f1", "video-active.png", "f1")]
        [InlineData(true, "INACTIVE", null, "video-inactive.png", "Media")]
        [InlineData(false, "ACTIVE", null, "video-other.png", "Media")]
        public void Mapper_picks_the_video_icon_by_state_and_files_unfiled_videos_under_media(bool complete, string state, string folderId, string icon, string parentId)
        {
            // A minimal video: empty Images and user objects, so there is no thumbnail for the
            // mapper to map.
            var video = new Video
            {
                Id = "v9", Name = "Nine", FolderId = folderId, Complete = complete, State = state, Images = new Images(),
                CreatedBy = new ModifyBy(), UpdatedBy = new ModifyBy(), Duration = 5
            };
            // The mapper is called directly, with a configuration built from the same dictionary
            // the connector starts with.
            var config = Garletor.Connectors.Tridion.BrightcoveConnector.Data.Mapper.MapBrightcoveVideo(video, Identity(nameof(BrightcoveVideo), "v9"),
                ConnectorHost.HostValueObject.Create<Garletor.Connectors.Tridion.BrightcoveConnector.Configuration.IBrightcoveConfiguration>(BrightcoveFixture.Configuration()));
            Assert.Equal((icon, parentId, StructureType.Folder, 5), (config.Icon.Id, config.ParentIdentity.Id, config.ParentIdentity.StructureType, config.Duration));
            // With empty Images, the Thumbnail stays null.
            Assert.Null(config.Thumbnail);
        }

        [Theory]
        [InlineData("Thumbnail", "image/jpeg")]
        public void Binary_reference_type_round_trips_through_its_url_safe_encoding(string entityType, string contentType)
        {
            var encoded = Helper.EncodeBinaryReference(new BinaryReferenceInfo { EntityType = entityType, ContentType = contentType });
            // Unescaping and escaping again must give back the same text, ignoring the case of
            // percent escapes, so the encoded text is already URL-safe.
            Assert.Equal(Uri.EscapeDataString(Uri.UnescapeDataString(encoded)), encoded, StringComparer.OrdinalIgnoreCase);
            var decoded = Helper.DecodeBinaryReference(encoded);
            Assert.Equal((entityType, contentType), (decoded.EntityType, decoded.ContentType));
            // A null info is refused rather than encoded.
            Assert.Throws<ArgumentNullException>(() => Helper.EncodeBinaryReference(null));
        }
    }
}
