/*
 * Starts the Dropbox connector in a ConnectorTestHost against a local DropboxServer over a fresh
 * temp folder, then calls its list, get-entity and download-binary capabilities. Each test builds
 * its own fixture and host. The host is configured with a newly issued access token, the fixture's
 * refresh token and client credentials, and URLs on the fixture's server. List, Named, Download
 * and Text wrap the capability lookups and shape the results. Dispose stops the host before the
 * fixture removes the server and folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Backend.Tests.Connectors;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Tridion.DropboxConnector;
using Garletor.Connectors.Tridion.DropboxConnector.Entities;
using Tridion.ConnectorFramework.Connector.SDK;
using Tridion.ConnectorFramework.Connector.SDK.Content;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Capabilities;
using Xunit;

namespace Backend.Tests.Dropbox
{
    // DropboxConnector (011) started by the host, its capabilities called against the Dropbox stand-in.
    public class DropboxConnectorTests : IDisposable
    {
        /// <summary>
        /// Field initialisers run before the constructor body, so the server exists by the time the
        /// constructor calls Start.
        /// </summary>
        private readonly DropboxFixture dropbox = new DropboxFixture();
        private readonly ConnectorTestHost host;

        /// <summary>
        /// xUnit creates a new instance for each test, so no host, token or folder is shared
        /// between tests.
        /// </summary>
        public DropboxConnectorTests()
        {
            host = Start(dropbox.Server.AddAccessToken());
        }

        public void Dispose()
        {
            // The connector is stopped before the server and folder it talks to go away.
            host.Dispose();
            dropbox.Dispose();
        }

        /// <summary>
        /// Blocks on StartAsync. The endpoint keys resolve against the server's base URI; for
        /// example, HostUrl becomes that URI plus 2/files. This is also used to start a second host
        /// with a different access token.
        /// </summary>
        private ConnectorTestHost Start(string accessToken) => ConnectorTestHost.StartAsync<DropboxConnector>(new Dictionary<string, object>
        {
            ["AccessToken"] = accessToken,
            ["RefreshToken"] = dropbox.RefreshToken,
            ["ClientId"] = dropbox.Server.ClientId,
            ["ClientSecret"] = dropbox.Server.ClientSecret,
            ["HostUrl"] = dropbox.Url("2/files"),
            ["BearerTokenUrl"] = dropbox.Url("oauth2/token"),
            ["DisconnectUrl"] = dropbox.Url("2/auth/token/revoke")
        }).Result;

        /// <summary>
        /// There are two awaits because the capability lookup is itself asynchronous; the type
        /// selects it, and null is used for the root's listing. The listing then runs with a
        /// default PaginationData.
        /// </summary>
        private static async Task<List<IEntity>> List(ConnectorTestHost connector, IEntityIdentity parent, string type = null) =>
            (await (await connector.Capability<IListEntitiesCapability>(type)).ListEntities(parent, new PaginationData())).Entities.ToList();

        /// <summary>
        /// Single throws when no entity of type T has the title, or when more than one does, so a
        /// missing or duplicated name fails the test.
        /// </summary>
        private static T Named<T>(IEnumerable<IEntity> entities, string title) where T : ContentBase => entities.OfType<T>().Single(e => e.Title == title);

        /// <summary>
        /// A size of 0 sends no options and gets the binary as stored; any other size asks for a
        /// result bounded by a size-by-size square.
        /// </summary>
        private async Task<IBinary> Download(IBinaryReference reference, int size = 0) =>
            await (await host.Capability<IDownloadBinaryCapability>()).DownloadBinary(reference, size == 0 ? null : new MultimediaDownloadOptions { MaxWidth = size, MaxHeight = size });

        private static string Text(IBinary binary) => new StreamReader(binary.Stream).ReadToEnd();

        [Fact]
        public async Task RootListsTheAccountAndItsIcon()
        {
            var root = await host.Connector.GetRoot();
            var entities = await List(host, root.Identity);

            // Assert.Equal compares sequences, so the order docs, readme.txt is checked as well as
            // the names.
            Assert.Equal(new[] { "docs", "readme.txt" }, entities.Cast<ContentBase>().Select(e => e.Title));
            Assert.All(entities, e => Assert.Equal(root.Identity.Id, e.ParentIdentity.Id));

            var icon = await Download(((DropboxRoot)root).Icon, 32);
            Assert.Equal("image/png", icon.ContentType);
            using (var image = Image.FromStream(icon.Stream)) Assert.Equal(32, image.Width);
        }

        [Fact]
        public async Task ListFolderGetFolderAndGetFile()
        {
            var docs = Named<DropboxFolder>(await List(host, (await host.Connector.GetRoot()).Identity), "docs");
            var entities = await List(host, docs.Identity, "DropboxFolder");

            // The fixture's plan.paper appears in this listing under the name plan.md.
            Assert.Equal(new[] { "doc", "photo.png", "plan.md", "sub" }, entities.Cast<ContentBase>().Select(e => e.Title));
            Assert.All(entities, e => Assert.Equal(docs.Identity.Id, e.ParentIdentity.Id));

            var folder = await (await host.Capability<IGetEntityCapability>("DropboxFolder")).GetEntity(Named<DropboxFolder>(entities, "doc").Identity);
            Assert.Equal(docs.Identity.Id, folder.ParentIdentity.Id);

            var photo = (DropboxFile)await (await host.Capability<IGetEntityCapability>("DropboxFile")).GetEntity(Named<DropboxFile>(entities, "photo.png").Identity);
            Assert.Equal("photo.png", photo.Title);
            Assert.Equal("image/png", photo.ContentType);
            Assert.Equal(new FileInfo(Path.Combine(dropbox.Folder, "docs", "photo.png")).Length, photo.Size);
            Assert.Equal(docs.Identity.Id, photo.ParentIdentity.Id);
        }

        [Fact]
        public async Task DownloadFileExportAndThumbnail()
        {
            var root = await List(host, (await host.Connector.GetRoot()).Identity);
            Assert.Equal("Read me", Text(await Download(Named<DropboxFile>(root, "readme.txt").BinaryReference)));
            // A text file offers no thumbnail reference at all.
            Assert.Null(Named<DropboxFile>(root, "readme.txt").Thumbnail);

            var docs = await List(host, Named<DropboxFolder>(root, "docs").Identity, "DropboxFolder");
            Assert.Equal("# Plan", Text(await Download(Named<DropboxFile>(docs, "plan.md").BinaryReference)));

            var thumbnail = await Download(Named<DropboxFile>(docs, "photo.png").Thumbnail, 64);
            Assert.Equal("image/jpeg", thumbnail.ContentType);
            using (var image = Image.FromStream(thumbnail.Stream))
            {
                Assert.Equal(System.Drawing.Imaging.ImageFormat.Jpeg.Guid, image.RawFormat.Guid);
                // The 400x200 photo, bounded by a 64 square, keeps its 2:1 ratio and becomes
                // 64x32; it is re-encoded as JPEG.
                Assert.Equal(new Size(64, 32), image.Size);
            }
        }

        [Fact]
        public async Task AnExpiredAccessTokenIsRefreshed()
        {
            // A lifetime of minus one second makes the starting token already expired. The root
            // still lists its two entries, so the connector obtains a working token before
            // listing. The using block disposes only this second host.
            using (var connector = Start(dropbox.Server.AddAccessToken(lifetime: TimeSpan.FromSeconds(-1))))
                Assert.Equal(2, (await List(connector, (await connector.Connector.GetRoot()).Identity)).Count);
        }

        // The token the connector builds from its configuration carries a local expiry (30 minutes); once past it,
        // calls that check the token must still go through (the token is refreshed) rather than be refused.
        [Fact]
        public async Task ALocallyExpiredTokenIsRefreshed()
        {
            // Reaches the authentication entity through the private fileService field and then its
            // private provider field. If either name changes, GetField returns null and the test
            // fails with a NullReferenceException.
            var provider = typeof(DropboxConnector).GetField("fileService", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(host.Connector);
            provider = provider.GetType().GetField("provider", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(provider);
            var entity = (AuthenticationEntity)provider.GetType().GetProperty("AuthenticationEntity", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(provider);
            // Thirty-one minutes back is one minute past the local expiry, so IsValid turns false
            // before any call is made.
            entity.Token.CreationDate = DateTime.UtcNow.AddMinutes(-31);
            Assert.False(entity.Token.IsValid());

            var readme = Named<DropboxFile>(await List(host, (await host.Connector.GetRoot()).Identity), "readme.txt");
            var file = await (await host.Capability<IGetEntityCapability>("DropboxFile")).GetEntity(readme.Identity);

            Assert.Equal("readme.txt", ((DropboxFile)file).Title);
            // The very entity object the test altered now holds a valid token again.
            Assert.True(entity.Token.IsValid());
        }

        [Fact]
        public async Task GetEntityRefusesANullIdentity()
        {
            await Assert.ThrowsAsync<ArgumentNullException>(async () => await (await host.Capability<IGetEntityCapability>("DropboxFile")).GetEntity(null));
            await Assert.ThrowsAsync<ArgumentNullException>(async () => await (await host.Capability<IGetEntityCapability>("DropboxFolder")).GetEntity(null));
        }
    }
}
