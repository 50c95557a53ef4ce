using System;
using System.Text;
using Newtonsoft.Json;
using Garletor.Connectors.Common.Contract.Common;

namespace Garletor.Connectors.Common.Contract.Configuration
{
    /// <summary>
    /// Configuration that is needed to establish a connection with a remote service.
    /// </summary>
    [Serializable]
    [CLSCompliant(true)]
    public class ConfigurationItem
    {
        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        /// <value>
        /// The username.
        /// </value>
        [JsonProperty("username")]
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the base url.
        /// </summary>
        /// <value>
        /// The base url.
        /// </value>
        [JsonProperty("hostUrl")]
        public string HostUrl { get; set; }
        
        /// <summary>
        /// Gets or sets the generate code url.
        /// </summary>
        /// <value>
        /// The generate code url.
        /// </value>
        [JsonProperty("authorizationCodeUrl")]
        public string AuthorizationCodeUrl { get; set; }

        /// <summary>
        /// Gets or sets the user password.
        /// </summary>
        /// <value>
        /// The user password.
        /// </value>
        [JsonProperty("password")]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the client id.
        /// </summary>
        /// <value>
        /// The client id.
        /// </value>
        [JsonProperty("clientId")]
        public string ClientId { get; set; }

        /// <summary>
        /// Gets or sets the client secret.
        /// </summary>
        /// <value>
        /// The client secret.
        /// </value>
        [JsonProperty("clientSecret")]
        public string ClientSecret { get; set; }

        /// <summary>
        /// Gets or sets the redirect url.
        /// </summary>
        /// <value>
        /// The redirect url.
        /// </value>
        [JsonProperty("redirectUrl")]
        public string RedirectUrl { get; set; }

        /// <summary>
        /// Gets the token.
        /// </summary>
        /// <value>
        /// The token.
        /// </value>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        [JsonProperty("code")]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the bearer token url.
        /// </summary>
        /// <value>
        /// The bearer token url.
        /// </value>
        [JsonProperty("bearerTokenUrl")]
        public string BearerTokenUrl { get; set; }
 
        /// <summary>
        /// Gets or sets the disconnect url.
        /// </summary>
        /// <value>
        /// The disconnect url.
        /// </value>
        [JsonProperty("disconnectUrl")]
        public string DisconnectUrl { get; set; }

        /// <summary>
        /// Gets or sets the grant type.
        /// </summary>
        /// <value>
        /// The grant type.
        /// </value>
        [JsonProperty("grantType")]
        public string GrantType { get; set; }

        /// <summary>
        /// Gets or sets the tenant name.
        /// </summary>
        /// <value>
        /// The tenant name.
        /// </value>
        [JsonProperty("tenantName")]
        public string TenantName { get; set; }
    }

    /// <summary>
    /// Extension methods for ConfigurationItem
    /// </summary>
    [CLSCompliant(true)]
    public static class ConfigurationItemExtension
    {
        /// <summary>
        /// Get the information of input configuration instance.
        /// Support pii token.
        /// </summary>
        /// <param name="configurationItem">configuration item</param>
        /// <returns>configuration item</returns>
        public static string Info(this ConfigurationItem configurationItem)
        {
            if (configurationItem == null)
            {
                return "[ConfigurationItem is null]";
            }

            var info = new StringBuilder();
            info.Append("[ConfigurationItem ");
            // ClientId, HostUrl, RedirectUrl and Username are logged as plain text. The secret and
            // the remaining URLs and tenant name are logged only as SHA-256 hashes. Blank fields
            // are skipped.
            if (!string.IsNullOrWhiteSpace(configurationItem.ClientId))
            {
                info.Append($"ClientId={configurationItem.ClientId} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.ClientSecret))
            {
                info.Append($"ClientSecret={PIITokenizationHelper.Sha256(configurationItem.ClientSecret)} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.HostUrl))
            {
                info.Append($"HostUrl={configurationItem.HostUrl} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.RedirectUrl))
            {
                info.Append($"RedirectUrl={configurationItem.RedirectUrl} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.Username))
            {
                info.Append($"Username={configurationItem.Username} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.Password))
            {
                // The password field is logged under the label UserPassword.
                info.Append($"UserPassword={PIITokenizationHelper.Sha256(configurationItem.Password)} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.AuthorizationCodeUrl))
            {
                info.Append($"AuthorizationCodeUrl={PIITokenizationHelper.Sha256(configurationItem.AuthorizationCodeUrl)} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.BearerTokenUrl))
            {
                info.Append($"BearerTokenUrl={PIITokenizationHelper.Sha256(configurationItem.BearerTokenUrl)} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.DisconnectUrl))
            {
                info.Append($"DisconnectUrl={PIITokenizationHelper.Sha256(configurationItem.DisconnectUrl)} ");
            }
            if (!string.IsNullOrWhiteSpace(configurationItem.TenantName))
            {
                info.Append($"TenantName={PIITokenizationHelper.Sha256(configurationItem.TenantName)} ");
            }
            // Token, Code and GrantType are never written to this output.
            info.Append("]");
            return info.ToString();
        }

        /// <summary>
        /// Check if the input object instance is valid
        /// 1. Check if the input object instance is null
        /// 2. Check if the mandatory property is null
        /// </summary>
        /// <param name="configurationItem">configuration item</param>
        /// <returns>configuration item</returns>
        public static bool IsValid(this ConfigurationItem configurationItem)
        {
            if (configurationItem == null)
            {
                return false;
            }

            // HostUrl is always required, whichever credentials are present.
            if (string.IsNullOrWhiteSpace(configurationItem.HostUrl))
            {
                return false;
            }

            // Username and password alone are enough, even when the client credentials are blank.
            if ((string.IsNullOrWhiteSpace(configurationItem.ClientId) || string.IsNullOrWhiteSpace(configurationItem.ClientSecret)) &&
                !string.IsNullOrWhiteSpace(configurationItem.Username) && !string.IsNullOrWhiteSpace(configurationItem.Password))
            {
                return true;
            }

            // ClientId and ClientSecret alone are enough, even when the user credentials are
            // blank.
            if ((string.IsNullOrWhiteSpace(configurationItem.Username) || string.IsNullOrWhiteSpace(configurationItem.Password)) &&
                !string.IsNullOrWhiteSpace(configurationItem.ClientId) && !string.IsNullOrWhiteSpace(configurationItem.ClientSecret))
            {
                return true;
            }

            // Both complete pairs together also pass. Taken with the two branches above, the rule
            // is: a host plus at least one complete credential pair.
            if (!string.IsNullOrWhiteSpace(configurationItem.Username) && !string.IsNullOrWhiteSpace(configurationItem.Password) &&
                   !string.IsNullOrWhiteSpace(configurationItem.ClientId) && !string.IsNullOrWhiteSpace(configurationItem.ClientSecret))
            {
                return true;
            }

            // Reached when neither pair is complete, for example a username with no password and a
            // client id with no secret.
            return false;
        }
    }
}
