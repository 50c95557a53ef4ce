namespace Garletor.Connectors.BrightcoveContentService.Utils
{
    public static class Constants
    {
        public static readonly string OauthUri = "https://oauth.brightcove.com/v4/access_token";
        public static readonly string OAuthGrantType = "client_credentials";
        public static readonly string PlayerBaseUri = "https://players.brightcove.net";
        public static readonly string CmsApiBaseUri = "https://cms.api.brightcove.com/v1/accounts";
        public static readonly string PlayersApiBaseUri = "https://players.api.brightcove.com/v2/accounts";        
    }
}
