/*
 * Drives the Dropbox content-service library directly against a local DropboxServer over a fresh
 * temp folder, with one fixture per test that is disposed after it. Most contexts come from
 * ContextFactory.Create over an AuthenticationEntity whose configuration and tokens point at that
 * server. A configuration feature can select another context type. Tests cover the
 * authorization-code login with refresh and revoke, translation uploads beside the original or
 * into a language folder, export names of native documents, folder parent ids, and the
 * developer-token service.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.ConnectedInfo;
using Garletor.Connectors.Common.Contract.Feature;
using Garletor.Connectors.Common.Extension.Identity;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.DropboxContentService.Content;
using Garletor.Connectors.DropboxContentService.Context;
using Garletor.Connectors.DropboxContentService.Contracts.Context;
using Xunit;

namespace Backend.Tests.Dropbox
{
    // 009's library calls, started through ContextFactory.Create, against the Dropbox stand-in.
    public class DropboxContentServiceTests : IDisposable
    {
        private readonly DropboxFixture dropbox = new DropboxFixture();

        public void Dispose() => dropbox.Dispose();

        /// <summary>
        /// Uses the path as both Id and Context of the encoded identity, which is the form these
        /// tests hand to the context for folders.
        /// </summary>
        private static string Id(string path) => ConnectedSystemIdentityHelper.Encode(new ConnectedSystemIdentity { Id = path, Context = path });

        /// <summary>
        /// A null folder gives a null id, which lists the root; Single requires exactly one entry
        /// with that full name.
        /// </summary>
        private static async Task<ConnectedFileSystemEntry> Listed(IContext context, string folder, string name)
        {
            var folderId = folder == null ? null : Id(folder);
            var entries = await context.GetContentInfoList(new ContentIdentity { Id = folderId });
            return entries.Single(e => e.FullName == name);
        }

        [Fact]
        public async Task CodeLoginRefreshAndRevoke()
        {
            var context = ContextFactory.Create(new AuthenticationEntity { Configuration = dropbox.Configuration() });
            var returnUri = new Uri(context.AuthenticationEntity.Configuration.RedirectUrl);

            // The code comes from the server's authorize endpoint for this redirect URI, and the
            // exchange passes the same URI.
            var token = await context.Authenticate(dropbox.Code(returnUri.ToString()), returnUri);
            Assert.True(token.IsValid());
            // Assert.Same shows that the entity holds the returned token object itself.
            Assert.Same(token, context.AuthenticationEntity.Token);
            Assert.True(await context.IsAuthenticated(token.AccessToken));

            // RefreshToken is reached through the concrete Context type, hence the cast.
            var refreshed = await ((Context)context).RefreshToken(returnUri);
            Assert.NotEqual(token.AccessToken, refreshed.AccessToken);
            Assert.True(await context.IsAuthenticated(refreshed.AccessToken));

            await context.Disconnect();
            Assert.Null(context.AuthenticationEntity);
            Assert.False(await context.IsAuthenticated(token.AccessToken));
            Assert.True(await context.IsAuthenticated(refreshed.AccessToken));
        }

        [Fact]
        public async Task CodeLoginRefusesAnUnknownCode()
        {
            var context = ContextFactory.Create(new AuthenticationEntity { Configuration = dropbox.Configuration() });
            await Assert.ThrowsAnyAsync<Exception>(() => context.Authenticate("code.unknown", new Uri("http://127.0.0.1/return")));
        }

        [Fact]
        public async Task ContextUploadsTheTranslationBesideTheOriginal()
        {
            var context = ContextFactory.Create(dropbox.Entity());
            var readme = await Listed(context, null, "readme.txt");

            // The language code goes between the name and the extension: readme.txt with fr gives
            // readme_fr.txt in the same folder.
            var uploaded = await context.UpdateContent(new ContentIdentity { Id = readme.Id }, "fr", new MemoryStream(Encoding.UTF8.GetBytes("Lisez-moi")));

            Assert.Equal("readme_fr.txt", uploaded.FullName);
            Assert.Equal("Lisez-moi", File.ReadAllText(Path.Combine(dropbox.Folder, "readme_fr.txt")));

            File.WriteAllText(Path.Combine(dropbox.Folder, "LICENSE"), "Licence");
            var licence = await Listed(context, null, "LICENSE");
            // With no extension the suffix is appended at the end, so LICENSE with fr gives
            // LICENSE_fr, and the original file keeps its text.
            uploaded = await context.UpdateContent(new ContentIdentity { Id = licence.Id }, "fr", new MemoryStream(Encoding.UTF8.GetBytes("Licence fr")));
            Assert.Equal("LICENSE_fr", uploaded.FullName);
            Assert.Equal("Licence", File.ReadAllText(Path.Combine(dropbox.Folder, "LICENSE")));
        }

        [Fact]
        public async Task ContextTransposeUploadsIntoALanguageFolderItCreates()
        {
            // A feature named Context whose value is a type's full name makes the factory build
            // that type in place of its default context.
            var features = new List<ConfigurationFeatureItem> { new ConfigurationFeatureItem { Name = "Context", Value = typeof(ContextTranspose).FullName } };
            var context = ContextFactory.Create(dropbox.Entity(), features);
            Assert.IsType<ContextTranspose>(context);
            var notes = await Listed(context, "/docs/doc", "notes.txt");

            await context.UpdateContent(new ContentIdentity { Id = notes.Id }, "de", new MemoryStream(Encoding.UTF8.GetBytes("Notizen")));
            // The second upload finds the de folder that the first one created and overwrites the
            // file inside it.
            await context.UpdateContent(new ContentIdentity { Id = notes.Id }, "de", new MemoryStream(Encoding.UTF8.GetBytes("Notizen 2")));

            Assert.Equal("Notizen 2", File.ReadAllText(Path.Combine(dropbox.Folder, "docs", "doc", "de", "notes.txt")));
        }

        // Native documents are listed (root and sub-folders alike) under their export name, and their translation keeps it.
        [Fact]
        public async Task NativeDocumentsAreRenamedToTheirExportInEveryFolder()
        {
            var context = ContextFactory.Create(dropbox.Entity());
            // The entry is found under its stored name plan.paper, while the name inside its
            // encoded id is already the export name.
            var plan = await Listed(context, "/docs", "plan.paper");
            Assert.Equal("plan.md", ConnectedSystemIdentityHelper.Decode(plan.Id).Name);

            var file = await context.GetFileInfo(new ContentIdentity { Id = plan.Id });
            Assert.Equal("plan.md", file.FullName);

            await context.UpdateContent(new ContentIdentity { Id = plan.Id }, "fr", new MemoryStream(Encoding.UTF8.GetBytes("# Projet")));
            // The translation takes the export extension: plan.md with fr gives plan_fr.md beside
            // the original.
            Assert.True(File.Exists(Path.Combine(dropbox.Folder, "docs", "plan_fr.md")));
        }

        // A folder's parent id is its path without the last segment, even where that name comes earlier in the path.
        [Fact]
        public async Task FolderParentIdDropsOnlyTheLastSegment()
        {
            var context = ContextFactory.Create(dropbox.Entity());
            var folder = await context.GetFolderInfo(new ContentIdentity { Id = Id("/docs/doc") });
            // Only the last segment is removed, so /docs/doc gives /docs/ with its trailing slash,
            // although doc also occurs inside docs.
            Assert.Equal("/docs/", folder.ParentId);
            var listed = await Listed(context, "/docs", "doc");
            // A listed folder reports the same parent id as GetFolderInfo does.
            Assert.Equal("/docs/", listed.ParentId);
        }

        [Fact]
        public async Task DeveloperTokenMode()
        {
            // This service works from the configuration alone and authenticates with a bare access
            // token, with no code or refresh token.
            var service = new DropboxSimpleContentService(dropbox.Configuration());
            var token = await service.Authenticate(dropbox.Server.AddAccessToken());
            Assert.True(await service.IsAuthenticated(token));

            var root = await service.GetContentInfoList(token);
            Assert.Equal(new[] { "docs", "readme.txt" }, root.Select(e => e.FullName));

            var refreshed = service.RefreshToken(token);
            // RefreshToken hands back a token with the same expiry, so nothing is renewed in this
            // mode.
            Assert.Equal(token.ExpiryDate, refreshed.ExpiryDate);
            await Assert.ThrowsAnyAsync<Exception>(() => service.Authenticate("sl.revoked"));
        }
    }
}
