using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;

using Garletor.Web.Delivery.DiscoveryService;
using Garletor.Web.Delivery.DiscoveryService.Tridion.WebDelivery.Platform;
using Garletor.Web.Delivery.Service;

namespace Garletor.AudienceManager.ContentDelivery.OData.Client
{
    /// <summary>
    /// Represents the settings retrieved from the Discovery Service's API
    /// </summary>
    internal class AudienceManagerSettings
    {
        // constants
        private const string SyncTargetIdKey = "AudienceManager-SynchronizationTarget";

        // fields
        private readonly int _publicationId;

        /// <summary>
        /// The URL of the AudienceManagerOData service
        /// </summary>
        public Uri ServiceUri { get; private set; }

        /// <summary>
        /// OAuth configured for the AudienceManagerOData service
        /// </summary>
        public bool IsODataServiceSecured { get; private set; }

        /// <summary>
        /// Settings are loaded at construction; any Discovery Service failure propagates, so no
        /// instance is returned without loaded settings.
        /// </summary>
        public AudienceManagerSettings(int publicationId)
        {
            _publicationId = publicationId;
            LoadCapabilities();
        }

        /// <summary>
        /// Load the settings
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The password for the Discovery Service is incorrect or Discovery service token could not
        /// be registered because the client id is invalid or does not have any grant permission.
        /// </exception>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private void LoadCapabilities()
        {
            try
            {
                var discoveryService = DiscoveryServiceProvider.Instance.ServiceClient;

                // check if the Audience Manager OData service is secured with OAuth
                IsODataServiceSecured = discoveryService.Configuration.IsOAuthEnabled;

                // get the correct publication mapping, retrieve the SyncTargetId from the extension properties
                string syncTargetId = GetSyncTargetIdFromPublicationMappings(discoveryService);

                // get the Audience Manager target, with the provided name
                var audienceManagerTarget = GetAudienceManagerTargetFromCapabilities(discoveryService, syncTargetId);

                // parse the service URL and port
                ServiceUri = new Uri(audienceManagerTarget.URI);
            }
            catch (Exception ex)
            {
                // Check if this is the OData service error
                if (Exceptions.ExceptionMessages.IsIncorrectCredentialsException(ex))
                {
                    // Credential and grant failures are rewrapped with the original as inner
                    // exception. Anything else, including AudienceManagerException for a missing
                    // mapping, is rethrown unchanged.
                    throw new InvalidOperationException(
                        Properties.Resources.ErrIncorrectCredentials, ex);
                }
                if (Exceptions.ExceptionMessages.IsInvalidGrantException(ex))
                {
                    throw new InvalidOperationException(
                        Properties.Resources.ErrInvalidGrantError, ex);
                }
                throw;
            }
        }

        /// <summary>
        /// Get the PublicationMapping and set the corresponding SyncTargetId
        /// </summary>
        /// <returns>The SyncTargetId of the matching publication</returns>
        /// <exception cref="Exceptions.AudienceManagerException">Thrown when there was no publication mapping found for the provided publication.</exception>
        private string GetSyncTargetIdFromPublicationMappings(IDiscoveryService discoveryServiceClient)
        {
            // Caching is off, so every load queries the current publication mappings.
            var query = new ODataClientQuery {AllowCaching = false};

            // All mappings are fetched and filtered in memory.
            var publicationMappings = discoveryServiceClient.CreateQuery<PublicationMapping>(query).ToList();
            
            // provide publication mapping 
            var publicationIdAsString = _publicationId.ToString(CultureInfo.InvariantCulture);
            // Ids are compared as strings against the invariant-culture publication id, for
            // example 12 becomes "12". If several match, the first one wins.
            var publicationMapping =
                    publicationMappings.FirstOrDefault(mapping => mapping.Id.Equals(publicationIdAsString));
            
            if (publicationMapping == null)
            {
                throw new Exceptions.AudienceManagerException(string.Format(CultureInfo.InvariantCulture,
                    Properties.Resources.ErrNoPublicationMapping, publicationIdAsString));
            }

            // Get the SyncTargetId from the extended properties
            var syncTargetIdKvp = publicationMapping.ExtensionProperties == null
                                      ? null
                                      : publicationMapping.ExtensionProperties.FirstOrDefault(
                                          kvp => kvp.Key.Equals(SyncTargetIdKey));
            // A null ExtensionProperties and a missing key raise the same error as a missing
            // mapping.
            if (syncTargetIdKvp == null)
            {
                throw new Exceptions.AudienceManagerException(string.Format(CultureInfo.InvariantCulture,
                    Properties.Resources.ErrNoPublicationMapping, publicationIdAsString));
            }

            return syncTargetIdKvp.Value;
        }

        /// <summary>
        /// Retrieves the Audience Manager Target from the EntityCapability
        /// </summary>
        /// <param name="discoveryServiceClient">The Discovery Service connection</param>
        /// <param name="syncTargetId">The name of the AM target. This is the key retrieved from the publication mapping, where CIL is telling which sync target to use</param>
        /// <returns>The Audience Manger Target that matches the name</returns>
        /// <exception cref="InvalidOperationException">Thrown when the capability could not be loaded or the sync target could not be found</exception>
        private AudienceManagerTarget GetAudienceManagerTargetFromCapabilities(IDiscoveryService discoveryServiceClient, string syncTargetId)
        {
            var query = new ODataClientQuery {AllowCaching = false}; // will always load the latest configuration

            // Make sure both the Audience manager capability and the Service Capabilities are loaded
            query.WithExpand("AudienceManagerTargets");
            // Only the first capability returned is used.
            var audienceManagerCapablity = discoveryServiceClient.CreateQuery<AudienceManagerCapability>(query).FirstOrDefault();

            if (audienceManagerCapablity == null)
            {
                throw new InvalidOperationException(Properties.Resources.ErrUnableLoadAMCapabilities);  
            }

            if(audienceManagerCapablity.AudienceManagerTargets == null || audienceManagerCapablity.AudienceManagerTargets.Count == 0)
            {
                throw new InvalidOperationException(Properties.Resources.ErrNoAMTargetsInCapability);
            }

            // Find the audience manager configuration that is specified in the publication setup
            // To do this, retrieve the information from the Publication Mapping
            var audienceManagerTarget = audienceManagerCapablity.AudienceManagerTargets.FirstOrDefault(
                target => syncTargetId.Equals(target.Name));

            // The target name comparison is case-sensitive, and the first matching target wins.
            if (audienceManagerTarget == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                    Properties.Resources.ErrAMTargetNotFound, syncTargetId));                
            }

            return audienceManagerTarget;
        }

        /// <summary>
        /// Reload the connection settings
        /// </summary>
        public void Reload()
        {
            // Properties are assigned as each step succeeds. If a later step fails,
            // IsODataServiceSecured may hold the new value while ServiceUri keeps the old one.
            LoadCapabilities();
        }
    }
}
