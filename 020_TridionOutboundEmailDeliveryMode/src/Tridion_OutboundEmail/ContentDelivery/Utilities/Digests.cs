#region Usings

using GarletorDigests = Garletor.AudienceManager.ContentDelivery.Profile.Digests;

#endregion

namespace Tridion.OutboundEmail.ContentDelivery.Utilities
{
    /// <summary>
    /// Passes straight through to Garletor's digest routines, so the hash format is entirely
    /// theirs. CheckPassword expects a digest produced by DigestPassword.
    /// </summary>
    public class Digests
    {
        #region Static methods

        /// <summary>
        /// Digests the password.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <returns></returns>
        public static string DigestPassword(string password)
        {
            return GarletorDigests.DigestPassword(password);
        }

        /// <summary>
        /// Determines whether the specified password and the digest will match after hashing.
        /// </summary>
        /// <param name="password">The password.</param>
        /// <param name="digest">The digest.</param>
        /// <returns>
        /// true if the two match after hashing the password; otherwise, false.
        /// </returns>
        public static bool CheckPassword(string password, string digest)
        {
            return GarletorDigests.CheckPassword(password, digest);
        }

        #endregion Static methods
    }
}
