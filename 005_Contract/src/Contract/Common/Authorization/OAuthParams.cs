using System;

namespace Garletor.Connectors.Common.Contract.Authorization
{
    /// <summary>
    /// This class container the oauth request parameter, it could be extended for different service by inherit this class.
    /// Guide for OAuth: https://oauth.net/2/ and https://developer.atlassian.com/cloud/confluence/oauth-2-3lo-apps/
    /// </summary>
    [CLSCompliant(true)]
    public class OAuthParams
    {
        /// <summary>constant string</summary>
        public const string AccessToken = "access_token";

        /// <summary>constant string</summary>
        public const string AccountId = "account_id";

        /// <summary>constant string</summary>
        public const string AuthorizationCode = "authorization_code";

        /// <summary>constant string</summary>
        public const string ClientId = "client_id";

        /// <summary>constant string</summary>
        public const string ClientSecret = "client_secret";

        /// <summary>constant string</summary>
        public const string Code = "code";

        /// <summary>constant string</summary>
        public const string Error = "error";

        /// <summary>constant string</summary>
        public const string ErrorDescription = "error_description";

        /// <summary>constant string</summary>
        public const string ExpiresIn = "expires_in";

        /// <summary>constant string</summary>
        public const string ExpiryDate = "expiry_date";

        /// <summary>constant string</summary>
        public const string GrantType = "grant_type";

        /// <summary>constant string</summary>
        public const string RedirectUri = "redirect_uri";

        /// <summary>constant string</summary>
        public const string RefreshToken = "refresh_token";

        /// <summary>constant string</summary>
        public const string ResponseType = "response_type";

        /// <summary>constant string</summary>
        public const string Scope = "scope";

        /// <summary>constant string</summary>
        public const string State = "state";

        /// <summary>constant string</summary>
        public const string TeamId = "team_id";

        /// <summary>constant string</summary>
        public const string TokenType = "token_type";
    }
}
