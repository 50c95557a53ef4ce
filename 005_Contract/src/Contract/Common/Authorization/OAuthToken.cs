using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Garletor.Connectors.Common.Contract.Common;

namespace Garletor.Connectors.Common.Contract.Authorization
{
    /// <summary>
    /// OAuth token.
    /// </summary>
    [Serializable]
    [DataContract]
    [CLSCompliant(true)]
    public class OAuthToken : IOAuthToken
    {
        [JsonIgnore]
        private long expiresIn {get;set;}
        [JsonIgnore]
        private DateTime creationDate;
        [JsonIgnore]
        private DateTime expiryDate;

        /// <summary>
        /// Constructor;
        /// </summary>
        public OAuthToken()
        {
            // Creation and expiry are both taken from UtcNow, so every date in this type is UTC.
            creationDate = DateTime.UtcNow;
            // The default lifetime is 1800 seconds, so a new token expires 30 minutes after
            // creation.
            expiryDate = DateTime.UtcNow.AddSeconds(AuthenticationHelper.DefaultExpireTime);
            // This rounds the remaining seconds to the nearest whole number, so the first reads
            // give about 1800.
            this.expiresIn = Convert.ToInt64(this.expiryDate.Subtract(DateTime.UtcNow).TotalSeconds);
            this.TokenType = "bearer";
        }        
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [JsonProperty("expires_in")]
        [DataMember(Name = "expires_in")]
        public long ExpiresIn
        {
            // Get the duration since creation
            get
            {
                // Reading recomputes the seconds left from now rather than returning the value
                // last set. With 1800 set, a read 600 seconds after creation gives 1200, and the
                // result goes negative after expiry. The cached field is overwritten too, and the
                // CreationDate setter reuses it.
                this.expiresIn = Convert.ToInt64(this.expiryDate.Subtract(DateTime.UtcNow).TotalSeconds);
                return this.expiresIn;
            }
            set 
            {
                // Sets the expire duration.
                this.expiresIn = value;
                // Expiry is measured from CreationDate, not from now. A later CreationDate
                // assignment moves the expiry again, and a later ExpiryDate assignment overrides
                // it. The final expiry therefore depends on the order values arrive during
                // deserialization.
                this.expiryDate = this.creationDate.AddSeconds(this.expiresIn);
            }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [JsonProperty("creation_date")]
        [DataMember(Name = "creation_date")]
        public DateTime CreationDate
        {
            get
            {
                return this.creationDate;
            }
            set
            {
                // A default DateTime is ignored, so an absent or zero creation_date keeps the
                // constructor's value.
                if (value != default(DateTime))
                {
                    this.creationDate = value;
                    // Sets the expiry date
                    this.expiryDate = this.creationDate.AddSeconds(this.expiresIn);
                }
            }
        }

        /// <summary>
        /// Gets or sets the expiry date.
        /// </summary>
        [JsonProperty("expiry_date")]
        [DataMember(Name = "expiry_date")]
        public DateTime ExpiryDate
        {
            get
            {
                return this.expiryDate;
            }
            set
            {
                // A default DateTime is ignored here as well, keeping the derived expiry.
                if (value != default(DateTime))
                {
                    this.expiryDate = value;
                }
            }
        }

        /// <summary>
        /// Access token.
        /// </summary>
        [JsonProperty("access_token")]
        [DataMember(Name = "access_token")]
        public string AccessToken { get; set; }

        /// <summary>
        /// Refresh token.
        /// </summary>
        [JsonProperty("refresh_token")]
        [DataMember(Name = "refresh_token")]
        public string RefreshToken { get; set; }

        /// <summary>
        /// Scope
        /// </summary>
        [JsonProperty("scope")]
        [DataMember(Name = "scope")]
        public string Scope { get; set; }

        /// <summary>
        /// Token type.
        /// </summary>
        [JsonProperty("token_type")]
        [DataMember(Name = "token_type")]
        public string TokenType { get; set; }
    }

    /// <summary>
    /// Extension methods
    /// </summary>
    [CLSCompliant(true)]
    public static class OAuthTokenExtension
    {
        /// <summary>
        /// Check if the token changed.
        /// </summary>
        /// <param name="originalToken"></param>
        /// <param name="newToken"></param>
        /// <returns>true if tokens changed, false otherwise.</returns>
        public static bool HasChanged(OAuthToken originalToken, OAuthToken newToken)
        {
            // Only the access and refresh token strings are compared; expiry, scope and type
            // changes do not count. Both tokens must be non-null.
            if (originalToken.AccessToken == newToken.AccessToken && originalToken.RefreshToken == newToken.RefreshToken)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Can this token be refreshed.
        /// </summary>
        /// <param name="oAuthToken">OAuth token.</param>
        /// <returns>true/false.</returns>
        public static bool CanRefresh(this OAuthToken oAuthToken)
        {
            // The token must be non-null. Blank or whitespace refresh tokens count as absent.
            if (string.IsNullOrWhiteSpace(oAuthToken.RefreshToken))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get the information of input OAuthToken instance
        /// </summary>
        /// <param name="oauthToken"></param>
        /// <returns>OAuthToken info.</returns>
        public static string Info(this OAuthToken oauthToken)
        {
            if (oauthToken == null)
            {
                return "[OAuthToken is null]";
            }

            var info = new System.Text.StringBuilder();
            info.Append("[OAuthToken ");
            if (!string.IsNullOrWhiteSpace(oauthToken.AccessToken))
            {
                // Token strings are logged only as SHA-256 hashes and are skipped entirely when
                // blank.
                info.Append($"AccessToken={PIITokenizationHelper.Sha256(oauthToken.AccessToken)} ");
            }
            info.Append($"CreationDate={oauthToken.CreationDate} ");
            // This read goes through the ExpiresIn getter, so the logged value is seconds left at
            // logging time.
            info.Append($"ExpiresIn={oauthToken.ExpiresIn} ");
            info.Append($"ExpiryDate={oauthToken.ExpiryDate} ");
            if (!string.IsNullOrWhiteSpace(oauthToken.TokenType))
            {
                info.Append($"TokenType={oauthToken.TokenType} ");
            }
            if (!string.IsNullOrWhiteSpace(oauthToken.RefreshToken))
            {
                info.Append($"RefreshToken={PIITokenizationHelper.Sha256(oauthToken.RefreshToken)} ");
            }
            info.Append("]");
            return info.ToString();
        }

        /// <summary>
        /// Check if the input OAuthToken instance is valid.
        /// </summary>
        /// <param name="oauthToken"></param>
        /// <returns>true/false</returns>
        public static bool IsValid(this OAuthToken oauthToken)
        {
            // A null token, a blank access token or an unset date makes the token invalid.
            if (string.IsNullOrWhiteSpace(oauthToken?.AccessToken) ||
               oauthToken.CreationDate == default(DateTime) ||
               oauthToken.ExpiryDate == default(DateTime)
            )
            {
                return false;
            }

            // This requires at least one second left after rounding to nearest. 0.6 seconds left
            // rounds to 1 and passes; 0.4 rounds to 0 and fails.
            return Convert.ToInt64(oauthToken.ExpiryDate.Subtract(DateTime.UtcNow).TotalSeconds) >= 1;
        }
    }

    /// <summary>
    /// Authentication helper class
    /// </summary>
    [CLSCompliant(true)]
    public static class AuthenticationHelper
    {
        /// <summary>
        /// Default expire time in seconds.
        /// </summary>
        public const long DefaultExpireTime = 1800;
    }
}
