using System;
using Garletor.Web.Delivery.ServicesCore.ClaimStore;

namespace Garletor.AudienceManager.ContentDelivery
{
    /// <summary>
    /// Provides strongly typed access to the tridion ambient framework.
    /// </summary>
    internal class AdfContext
    {
        /// <summary>
        /// Claim name for the publication ID
        /// </summary>
        public static readonly Uri TafPublicationId = new Uri("taf:claim:publication:id");

        /// <summary>
        /// Claim name for the request's full url
        /// </summary>
        public static readonly Uri TafRequestFullUrl = new Uri("taf:request:full_url");

        /// <summary>
        /// Internal contact key.
        /// </summary>
        public static readonly Uri TafInternalContactKey = new Uri("taf:claim:tracking:internalcontactid");

        /// <summary>
        /// Provides access to the ClaimStore
        /// </summary>
        /// <returns>The claimstore</returns>
        public static IClaimStore GetClaimStore()
        {
            // Any exception from reading the ambient claim store is swallowed and reported as
            // null. Every caller must treat null as "no claim store" and fall back instead of
            // failing.
            try
            {
                return AmbientDataContext.CurrentClaimStore;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
