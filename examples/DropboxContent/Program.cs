// A short example of the Dropbox content-service library (009), started through ContextFactory.Create as an
// application would: the settings file holds the ConfigurationItem, the features (a "Context" feature naming
// ContextTranspose switches the translated uploads to language folders) and the token, which login and refresh
// store back into it.
//
//   DropboxContent.exe <settings.json> login <code>             OAuth2 code login (code from /oauth2/authorize)
//   DropboxContent.exe <settings.json> refresh                  a new access token from the refresh token
//   DropboxContent.exe <settings.json> revoke                   revokes the access token (Disconnect)
//   DropboxContent.exe <settings.json> list [<folder path>]
//   DropboxContent.exe <settings.json> upload <file path> <language> <local file>   the translated file
//   DropboxContent.exe <settings.json> simple <developer token> [<folder path>]     developer-token mode
//
// settings.json: { "configuration": { "hostUrl": ..., "clientId": ..., "clientSecret": ..., "redirectUrl": ...,
//                  "bearerTokenUrl": ..., "disconnectUrl": ... }, "features": [ { "name": ..., "value": ... } ],
//                  "token": { "access_token": ..., "refresh_token": ... } }
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Garletor.Connectors.Common.Contract.Authorization;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.Common.Contract.Feature;
using Garletor.Connectors.Common.Extension.Identity;
using Garletor.Connectors.ContentService.Contract;
using Garletor.Connectors.DropboxContentService.Content;
using Garletor.Connectors.DropboxContentService.Context;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DropboxContent
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: DropboxContent.exe <settings.json> login|refresh|revoke|list|upload|simple [args]");
                return 2;
            }
            try
            {
                Console.WriteLine(JsonConvert.SerializeObject(RunAsync(args[0], args[1], args.Skip(2).ToArray()).GetAwaiter().GetResult(), Formatting.Indented));
                return 0;
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                return 1;
            }
        }

        private static async Task<object> RunAsync(string settingsFile, string command, string[] a)
        {
            var settings = JObject.Parse(File.ReadAllText(settingsFile));
            var entity = new AuthenticationEntity
            {
                Configuration = settings["configuration"].ToObject<ConfigurationItem>(),
                Token = settings["token"]?.ToObject<OAuthToken>()
            };
            var context = ContextFactory.Create(entity, settings["features"]?.ToObject<List<ConfigurationFeatureItem>>());
            var returnUri = new Uri(entity.Configuration.RedirectUrl);
            switch (command)
            {
                case "login":
                    return Store(settings, settingsFile, await context.Authenticate(a[0], returnUri));
                case "refresh":
                    var refreshed = await context.RefreshToken(entity.Token.RefreshToken);
                    refreshed.RefreshToken = refreshed.RefreshToken ?? entity.Token.RefreshToken;
                    return Store(settings, settingsFile, refreshed);
                case "revoke":
                    await context.Disconnect();
                    return new { Revoked = true, Authenticated = await context.IsAuthenticated(entity.Token.AccessToken) };
                case "list":
                    return await context.GetContentInfoList(Folder(a.Length > 0 ? a[0] : ""));
                case "upload":
                    var parent = a[0].Substring(0, a[0].LastIndexOf('/'));
                    var file = (await context.GetContentInfoList(Folder(parent))).Single(e => e.FullName == a[0].Substring(parent.Length + 1));
                    using (var content = File.OpenRead(a[2]))
                        return await context.UpdateContent(new ContentIdentity { Id = file.Id }, a[1], content);
                case "simple":
                    var service = new DropboxSimpleContentService(entity.Configuration);
                    var token = await service.Authenticate(a[0]);
                    return await service.GetContentInfoList(token, new ContentIdentity { Id = a.Length > 1 ? a[1] : "" });
                default:
                    throw new ArgumentException("Unknown command " + command);
            }
        }

        private static ContentIdentity Folder(string path) =>
            new ContentIdentity { Id = path == "" ? null : ConnectedSystemIdentityHelper.Encode(new ConnectedSystemIdentity { Id = path, Context = path }) };

        private static OAuthToken Store(JObject settings, string settingsFile, OAuthToken token)
        {
            settings["token"] = JObject.FromObject(token);
            File.WriteAllText(settingsFile, settings.ToString());
            return token;
        }
    }
}
