using System;

namespace Garletor.Connectors.Common.Contract.Authorization
{
    /// <summary>
    /// Interface for a token.
    /// </summary>
    [CLSCompliant(true)]
    public interface IOAuthToken
    {
        /// <summary>
        /// Token value.
        /// </summary>
        string AccessToken { get; set; }

        /// <summary>
        /// Expire time.
        /// </summary>
        long ExpiresIn { get; set; }

        /// <summary>
        /// Expiry date.
        /// </summary>
        DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Creation date.
        /// </summary>
        DateTime CreationDate { get; set; }

        /// <summary>
        /// Refresh token.
        /// </summary>
        string RefreshToken { get; set; }

        /// <summary>
        /// Token type.
        /// </summary>
        string TokenType { get; set; }

        /// <summary>
        /// Scope
        /// </summary>
        string Scope { get; set; }
    }

}
