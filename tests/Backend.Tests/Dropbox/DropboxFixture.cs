/*
 * Creates a uniquely named temp folder holding a small file tree and a 400x200 PNG, then starts a
 * DropboxServer over it with PageSize 2 and registers one refresh token. Url, Configuration and
 * Entity point clients at that server, and Entity issues a new access token on each call. Code
 * performs the authorize step to obtain a code. Dispose stops the server and then deletes the
 * folder with everything written into it.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net.Http;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Configuration;
using Servers;

namespace Backend.Tests.Dropbox
{
    /// <summary>A Dropbox stand-in on a fresh folder: readme.txt, docs/{plan.paper, photo.png, doc/notes.txt, sub/}.</summary>
    public sealed class DropboxFixture : IDisposable
    {
        public DropboxFixture()
        {
            // A GUID in N format keeps each fixture's folder apart from every other fixture's.
            Folder = Path.Combine(Path.GetTempPath(), "dropbox-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Folder, "docs", "doc"));
            Directory.CreateDirectory(Path.Combine(Folder, "docs", "sub"));
            File.WriteAllText(Path.Combine(Folder, "readme.txt"), "Read me");
            File.WriteAllText(Path.Combine(Folder, "docs", "plan.paper"), "# Plan");
            File.WriteAllText(Path.Combine(Folder, "docs", "doc", "notes.txt"), "notes");
            using (var image = new Bitmap(400, 200))
            {
                using (var graphics = Graphics.FromImage(image)) graphics.Clear(Color.SteelBlue);
                image.Save(Path.Combine(Folder, "docs", "photo.png"), ImageFormat.Png);
            }
            Server = DropboxServer.Start(Folder);
            Server.PageSize = 2;
            RefreshToken = Server.AddRefreshToken();
        }

        public string Folder { get; }
        public DropboxServer Server { get; }
        public string RefreshToken { get; }
        /// <summary>
        /// Resolves a relative path against the base URI, so the way the base ends decides whether
        /// the path is appended or replaces the base's last segment.
        /// </summary>
        public string Url(string path) => new Uri(Server.BaseUri, path).ToString();

        public ConfigurationItem Configuration() => new ConfigurationItem
        {
            ClientId = Server.ClientId,
            ClientSecret = Server.ClientSecret,
            HostUrl = Url("2/files"),
            BearerTokenUrl = Url("oauth2/token"),
            DisconnectUrl = Url("2/auth/token/revoke"),
            RedirectUrl = "http://127.0.0.1/return"
        };

        public AuthenticationEntity Entity() => new AuthenticationEntity
        {
            Configuration = Configuration(),
            Token = new OAuthToken { AccessToken = Server.AddAccessToken(), RefreshToken = RefreshToken }
        };

        /// <summary>What a user's consent on /oauth2/authorize hands to the redirect URI.</summary>
        public string Code(string redirectUri)
        {
            // Redirects are not followed, so the authorize response itself is kept and the code is
            // read from its Location header.
            using (var client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }))
            {
                var response = client.GetAsync(Url("oauth2/authorize?response_type=code&client_id=" + Server.ClientId + "&redirect_uri=" + Uri.EscapeDataString(redirectUri))).Result;
                return System.Web.HttpUtility.ParseQueryString(response.Headers.Location.Query)["code"];
            }
        }

        public void Dispose()
        {
            Server.Stop();
            // The recursive delete also removes the translations and folders that tests created.
            Directory.Delete(Folder, true);
        }
    }
}
