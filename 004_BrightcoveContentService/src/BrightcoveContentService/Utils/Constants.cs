/*
 * Holds the endpoint base URIs, each read once from an environment variable when the class is
 * first used, falling back to the built-in default when that variable is unset; the grant type is
 * fixed. Because the values are static readonly, later changes to the environment are not seen.
 */
namespace Garletor.Connectors.BrightcoveContentService.Utils
{
    public static class Constants
    {
        public static readonly string OauthUri = Setting("BRIGHTCOVE_OAUTH_URI", "https://oauth.brightcove.com/v4/access_token");
        public static readonly string OAuthGrantType = "client_credentials";
        public static readonly string PlayerBaseUri = Setting("BRIGHTCOVE_PLAYER_BASE_URI", "https://players.brightcove.net");
        public static readonly string CmsApiBaseUri = Setting("BRIGHTCOVE_CMS_API_BASE_URI", "https://cms.api.brightcove.com/v1/accounts");
        public static readonly string PlayersApiBaseUri = Setting("BRIGHTCOVE_PLAYERS_API_BASE_URI", "https://players.api.brightcove.com/v2/accounts");        

        private static string Setting(string name, string defaultValue) => System.Environment.GetEnvironmentVariable(name) ?? defaultValue;
    }
}
