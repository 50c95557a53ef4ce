using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

using Microsoft.OData.Client;

using Garletor.AudienceManager.ContentDelivery.Exceptions;
using Garletor.AudienceManager.ContentDelivery.Converters.Profile;
using Garletor.AudienceManager.ContentDelivery.Logging;
using Garletor.AudienceManager.ContentDelivery.OData.Client.Functions;
using Garletor.AudienceManager.ContentDelivery.Profile;
using Garletor.AudienceManager.ContentDelivery.Serialization;
using Garletor.AudienceManager.ContentDelivery.Converters.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Segmentation;
using Garletor.AudienceManager.ContentDelivery.Tracking;

using Garletor.Web.Delivery.DiscoveryService;

using TrackingResult = Garletor.AudienceManager.ContentDelivery.Tracking.TrackingResult;

namespace Garletor.AudienceManager.ContentDelivery.OData.Client
{
    /// <summary>
    /// General client for interacting with OData Audience Manager Service
    /// </summary>
    internal class AudienceManagerServiceClient
    {
        /// <summary>
        /// One shared instance, tied to a single publication id; GetInstance replaces it whenever a
        /// different publication id is requested.
        /// </summary>
        private static AudienceManagerServiceClient _instance;
        private static readonly object LockObject = new object();

        public const string ContactsNamespace = "GARLETOR.AudienceManager.OData.Profile";
        public const string SegmentsNamespace = "GARLETOR.AudienceManager.OData.Segmentation";

        private AudienceManagerSettings _audienceManagerSettings;
        private readonly int _publicationId;

        /// <summary>
        /// Instances come only from GetInstance. Construction loads settings from the Discovery
        /// Service, so it can throw.
        /// </summary>
        private AudienceManagerServiceClient(int publicationId)
        {
            _publicationId = publicationId;
            Inialize();
        }

        /// <summary>
        /// Settings must be loaded first because the service URI comes from them. The
        /// BuildingRequest handler makes every request from this client pass through
        /// AddAuthenticationHeader.
        /// </summary>
        private void Inialize()
        {
            _audienceManagerSettings = new AudienceManagerSettings(_publicationId);

            Client = new GARLETORAudienceManagerOData(_audienceManagerSettings.ServiceUri);
            Client.BuildingRequest += Client_BuildingRequest;
        }

        /// <summary>
        /// Raised by the OData client before each request is sent.
        /// </summary>
        private void Client_BuildingRequest(object sender, BuildingRequestEventArgs e)
        {
            AddAuthenticationHeader(e.Headers);
        }

        /// <summary>
        /// Adds the OAuth authentication header value to the connection
        /// </summary>
        /// <param name="headers"></param>
        private void AddAuthenticationHeader(IDictionary<string, string> headers)
        {
            // check if OAuth is enabled for the specified AudienceManager
            // if not, do not execute any code that requires an access token
            // the client only need to authorization to connect to the themis API.
            // An exception is thrown if the OData service is enabled but there is no authorization to connect to the services.
            if (!_audienceManagerSettings.IsODataServiceSecured)
            {
                // Without OAuth no header is added and the Discovery Service client is never
                // touched.
                return;
            }

            // The header name and value are read on every request and are not stored in this
            // class.
            var authHeaderName = DiscoveryServiceClient.Instance.AuthRequestHeaderName;
            var authHeaderValue = DiscoveryServiceClient.Instance.AuthRequestHeaderValue;
            
            // It is not possible to use the proxy as the url is not the same as the one that is used for this OData service client.
            headers.Add(authHeaderName, authHeaderValue);
        }

        internal GARLETORAudienceManagerOData Client { get; private set; }

        /// <summary>
        /// Get the structure of the ExtendedDetails
        /// </summary>
        public ExtendedDetails GetExtendedDetailStructure()
        {
            // Serialized string
            var function = new BoundFunction<string>(Client, "GetExtendedDetailStructureAsString", "Contacts");
            // Only a null result counts as a failure here; an empty string goes on to the
            // deserializer.
            var serializedExtendedDetailsStructure = function.Execute();

            if (serializedExtendedDetailsStructure == null)
            {
                throw new InvalidOperationException(Properties.Resources.ErrUnableToReadExtendedDetailStructure);
            }

            // Deserialize
            var extendedDetailStructure =
                JsonAudienceManagerSerializer<OData.Proxies.Profile.ExtendedDetailStructure>.Deserialize(
                    serializedExtendedDetailsStructure);

            // Convert to common
            return ExtendedDetailStructureConverters.ODataToApi(extendedDetailStructure);
        }

        /// <summary>
        /// Get a collection of all the segments.
        /// </summary>
        /// <returns></returns>
        public Segments GetSegments()
        {
            // Segment functions live in SegmentsNamespace, while the Contacts-bound function above
            // keeps the default namespace.
            var function = new BoundFunction<string>(Client, "GetSegmentsAsString", "Segments") { Namespace = SegmentsNamespace };

            // hold serialized string
            var serializedSegments = function.Execute();

            if (serializedSegments == null)
            {
                throw new InvalidOperationException(Properties.Resources.ErrUnableToLoadSegments);
            }

            // Deserialize json
            // this is done as we need to convert this odata proxy to the api class and DD4T version (de-serialized in DD4T domain DLL)
            var segments = JsonAudienceManagerSerializer<List<OData.Proxies.Segmentation.Segment>>.Deserialize(serializedSegments);

            // Convert from OData type to common types
            return SegmentsConverters.ODataToApi(segments);
        }

        /// <summary>
        /// Finds and returns the contact with the specified internal id
        /// </summary>
        public Contact GetContact(int? internalId, string emailQueryString, IEnumerable<string> identitificatonKeys)
        {
            // Service errors become an AudienceManagerException when one can be recognised in the
            // exception chain; otherwise "throw;" rethrows the original with its stack trace
            // intact.
            try
            {
                var function = new UnboundAction<string>(Client, "GetContactAsStringImport");

                // the identificationKeys param must be serialized
                var serializedIdentiticationKeys = identitificatonKeys == null ? null : JsonAudienceManagerSerializer<IEnumerable<string>>.Serialize(identitificatonKeys);

                // add the parameters
                function.Parameters.Add("internalId", internalId);
                function.Parameters.Add("emailQueryString", emailQueryString);
                // A null key list is sent as a null parameter, not as an empty JSON array.
                function.Parameters.Add("identificationKeys", serializedIdentiticationKeys);

                // holds the serialized string
                var serializedContact = function.Execute();

                if (serializedContact == null)
                {
                    // Formatted with the invariant culture; a null internalId shows as an empty
                    // value in the message.
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture,
                        Properties.Resources.ErrContactNotFoundInternalId, internalId));
                }

                var contact = JsonAudienceManagerSerializer<OData.Proxies.Profile.Contact>.Deserialize(serializedContact);

                return ContactConverters.ODataToApi(contact);
            }
            catch (Exception ex)
            {
                var exception = FindAudienceManagerException(ex);
                if (exception != null)
                {
                    // This throws the mapped exception, so its stack trace starts here and not at
                    // the service call.
                    throw exception;
                }
                throw;
            }
        }

        /// <summary>
        /// Create a new contact
        /// </summary>
        public int CreateContact(Contact contact, String confirmationEmailIdentifier)
        {
            try
            {
                var function = new UnboundAction<string>(Client, "CreateContactAsStringImport");

                // add the parameters
                var serializedContact = contact.ApiToOData().Serialize();
                function.Parameters.Add("serializedContact", serializedContact);
                function.Parameters.Add("confirmationEmailIdentifier", confirmationEmailIdentifier);

                // holds the serialized string
                var serializedContactResult = function.Execute();

                // Only the InternalId of the returned contact is used.
                var contactResult = OData.Proxies.Profile.Contact.Deserialize(serializedContactResult);

                return contactResult.InternalId;
            }
            catch (Exception ex)
            {
                var exception = FindAudienceManagerException(ex);
                if (exception != null)
                {
                    throw exception;
                }
                throw;
            }
        }

        /// <summary>
        /// Update an already existing contact
        /// </summary>
        public void UpdateContact(Contact contact, String confirmationEmailIdentifier)
        {
            try
            {
                var function = new UnboundAction<string>(Client, "UpdateContactAsStringImport");

                // add the parameters
                var serializedContact = contact.ApiToOData().Serialize();
                function.Parameters.Add("serializedContact", serializedContact);
                function.Parameters.Add("confirmationEmailIdentifier", confirmationEmailIdentifier);

                // The return value of the action is discarded.
                function.Execute();

                // No result is returned to validate if it is probably or not.
            }
            catch (Exception ex)
            {
                var exception = FindAudienceManagerException(ex);
                if (exception != null)
                {
                    throw exception;
                }
                throw;
            }
        }

        /// <summary>
        /// Get the segments for the contact.
        /// This method executes the CIL logic based on Market rules etc. and returns one Single segment based on the markets rule.
        /// </summary>
        public Segments GetSegmentsForContact(Contact contact)
        {
            var function = new UnboundAction<string>(Client, "GetSegmentsForContactAsStringImport") { Namespace = SegmentsNamespace };

            // add the parameters
            var serializedContact = contact.ApiToOData().Serialize();
            function.Parameters.Add("serializedContact", serializedContact);

            // Holds the serialized segments
            var serializedSegments = function.Execute();

            // Deserialize json to OData.Proxies
            var segments = JsonAudienceManagerSerializer<List<OData.Proxies.Segmentation.Segment>>.Deserialize(serializedSegments);

            return SegmentsConverters.ODataToApi(segments);
        }

        public String DigestPassword(String passwordToDigest)
        {
            // Holds the serialized password that should be digest (serialized as a json string)
            var serializedPasswordToDigest = JsonAudienceManagerSerializer<String>.Serialize(passwordToDigest);

            // The password is sent JSON-encoded, as a quoted string, and the result is
            // JSON-decoded the same way.
            var function = new UnboundAction<string>(Client, "DigestPasswordImport")
            {
                Parameters = {{"serializedPasswordToDigest", serializedPasswordToDigest}}
            };

            // the result is a serialized json string
            var serializedResult = function.Execute();

            // Deserialized to json
            var result = JsonAudienceManagerSerializer<String>.Deserialize(serializedResult);

            return result;
        }

        public bool CheckPassword(String password, String digest)
        {
            // Holds the serialized password that should be digest (serialized as a json string)
            var serializedSerializedPassword = JsonAudienceManagerSerializer<String>.Serialize(password);
            var serializedDigest = JsonAudienceManagerSerializer<String>.Serialize(digest);

            // Both inputs are sent JSON-encoded, but the action returns a bool directly, so
            // nothing is deserialized.
            var function = new UnboundAction<bool>(Client, "CheckPasswordImport")
            {
                Parameters = {{"serializedPassword", serializedSerializedPassword}, {"serializedDigest", serializedDigest}}
            };

            var validated = function.Execute();

            return validated;
        }

        public TrackingResult TrackAction(TrackingAction trackingAction, String queryStringParam)
        {
            // Holds the serialized tracking action and query string parameter
            var serializedTrackingAction = ((int)trackingAction).ToString(CultureInfo.InvariantCulture);
            // Unlike the tracking action above, which is sent as its plain invariant-culture
            // integer, the query string parameter is JSON-encoded.
            var serializedQueryStringParam = JsonAudienceManagerSerializer<String>.Serialize(queryStringParam);
            var result = JsonAudienceManagerSerializer<OData.Proxies.Tracking.TrackingResult>.Deserialize(
                new UnboundAction<String>(Client, "TrackActionImport")
                {
                    Parameters =
                        {
                            {"serializedQueryStringParam", serializedQueryStringParam},
                            {"serializedTrackingAction", serializedTrackingAction}
                        }
                }.Execute());

            // A LinkItemId that TcmUri cannot parse is logged and dropped, so the result then
            // carries only the link URL.
            TcmUri linkItemTcm = null;
            try
            {
                linkItemTcm = result.LinkItemId == null ? null : new TcmUri(result.LinkItemId);
            }
            catch (Exception ex)
            {
                Logger.LogException(
                    new AudienceManagerException(
                        string.Format(CultureInfo.InvariantCulture, Properties.Resources.ErrParseTcmUri, result.LinkItemId),
                        ex));
                // If the tcmuri conversion fails, just remove the link item, instead of returning incorrect data
                linkItemTcm = null;
            }
            return new TrackingResult
                       {
                           LinkUrl = result.LinkUrl,
                           LinkItemId = linkItemTcm
                       };
        }

        /// <summary>
        /// The lock makes the check and the replacement one step. Alternating between publications
        /// rebuilds the client and reloads settings on every switch. Callers already holding the
        /// previous instance keep using it.
        /// </summary>
        public static AudienceManagerServiceClient GetInstance(int publicationId)
        {
            // Because the AudienceManager classes do not implement multiple publications, the singleton is reset when the publication id changes.
            lock (LockObject)
            {
                if (_instance != null && _instance._publicationId == publicationId)
                    return _instance;

                _instance = new AudienceManagerServiceClient(publicationId);
                return _instance;
            }
        }

        /// <summary>
        /// Try to find an exception in the exception stack trace
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        private static AudienceManagerException FindAudienceManagerException(Exception ex)
        {
            // Walks from the outermost exception inward and returns the first whose message maps
            // to an AudienceManagerException, or null if none does.
            var exception = ex;
            while (exception != null)
            {
                var audienceManagerException = AudienceManagerException.GetAudienceManagerException(exception.Message);
                if (audienceManagerException != null)
                {
                    return audienceManagerException;
                }
                exception = exception.InnerException;
            }
            return null;
        }
    }
}
