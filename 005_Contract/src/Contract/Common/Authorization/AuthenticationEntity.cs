using System;
using System.Collections.Generic;
using Garletor.Connectors.Common.Contract.Configuration;
using Garletor.Connectors.Common.Contract.Feature;

namespace Garletor.Connectors.Common.Contract.Authorization
{
    /// <summary>
    /// Authentication entity
    /// </summary>
    [Serializable]
    [CLSCompliant(true)]
    public class AuthenticationEntity
    {
        /// <summary>
        /// constructor
        /// </summary>
        public AuthenticationEntity()
        {
            // Configuration starts as an empty item so callers can fill it in directly.
            // FeatureList and Token stay null until they are assigned.
            Configuration = new ConfigurationItem();
        }
        /// <summary>
        /// feature list
        /// </summary>
        public List<ConfigurationFeatureItem> FeatureList { get; set; }

        /// <summary>
        /// Gets or sets the configuration.
        /// </summary>
        public ConfigurationItem Configuration { get; set; }

        /// <summary>
        /// dll version
        /// </summary>
        public string Version { get; set; }
        private OAuthToken token;

        /// <summary>
        /// Gets or sets the token.
        /// </summary>
        public OAuthToken Token
        {
            get
            {
                return token;
            }
            set
            {
                token = value;
            }
        }
    }

    /// <summary>
    /// Extension methods
    /// </summary>
    [CLSCompliant(true)]
    public static class AuthenticationEntityExtension
    {
        /// <summary>
        /// Get the information of input AuthenticationEntity instance.
        /// </summary>
        /// <param name="authenticationEntity"></param>
        /// <returns>AuthenticationEntity</returns>
        public static string Info(this AuthenticationEntity authenticationEntity)
        {
            if (authenticationEntity == null)
            {
                return "[AuthenticationEntity is null]";
            }

            // Both Info calls are null-tolerant extensions, so a missing token prints "[OAuthToken
            // is null]" instead of throwing. Secret values appear only as SHA-256 hashes.
            return $"[AuthenticationEntity {authenticationEntity.Token.Info()} {authenticationEntity.Configuration.Info()}]";
        }

        /// <summary>
        /// Check if the input AuthenticationEntity instance is valid.
        /// </summary>
        /// <param name="authenticationEntity"></param>
        /// <returns>AuthenticationEntity</returns>
        public static bool IsValid(this AuthenticationEntity authenticationEntity)
        {
            if (authenticationEntity == null)
            {
                return false;
            }

            // Both parts must pass. A null Token fails its own IsValid, so this returns false.
            return authenticationEntity.Configuration.IsValid() && authenticationEntity.Token.IsValid();
        }
    }
}
