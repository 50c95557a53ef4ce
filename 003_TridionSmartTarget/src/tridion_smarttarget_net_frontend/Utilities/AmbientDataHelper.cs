using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;
using Garletor.Web.Experience.Logging;
using Tridion.ContentDelivery.AmbientData;

namespace Tridion.SmartTarget.Utils
{
    /// <summary>
    /// A collection of utility methods for working with SmartTarget Ambient Data.
    /// </summary>
    public class AmbientDataHelper
    {
        /// <summary>
        /// The claim uri for the Request Uri
        /// </summary>
        protected const string CLAIM_REQUEST_URI = "taf:request:uri";
        /// <summary>
        /// The claim uri for the Full Url
        /// </summary>
        protected const string CLAIM_REQUEST_FULL_URL = "taf:request:full_url";
        /// <summary>
        /// The claim uri for the Request Headers
        /// </summary>
        protected const string CLAIM_REQUEST_HEADERS = "taf:request:headers";
        /// <summary>
        /// The claim uri for the Response Headers
        /// </summary>
        protected const string CLAIM_RESPONSE_HEADERS = "taf:response:headers";
        /// <summary>
        /// The claim uri for the Request Parameters
        /// </summary>
        protected const string CLAIM_REQUEST_PARAMETERS = "taf:request:parameters";
        /// <summary>
        /// The claim uri for the Request Cookies
        /// </summary>
        protected const string CLAIM_REQUEST_COOKIES = "taf:request:cookies";
        /// <summary>
        /// The claim uri for the Server Variables
        /// </summary>
        protected const string CLAIM_SERVER_VARIABLES = "taf:server:variables";
        /// <summary>
        /// The claim uri for the Session ID
        /// </summary>
        protected const string CLAIM_SESSION_ID = "taf:session:id";
        /// <summary>
        /// The claim uri for the Tracking ID
        /// </summary>
        protected const string CLAIM_TRACKING_ID = "taf:tracking:id";
        /// <summary>
        /// The claim uri for the Session attributes
        /// </summary>
        protected const string CLAIM_SESSION_ATTRIBUTES = "taf:session:attributes";
        /// <summary>
        /// The claim uri for the Default Cookie Domain
        /// </summary>
        protected const string CLAIM_DEFAULT_COOKIE_CLAIM = "taf:response:cookie:generation";
        /// <summary>
        /// The claim uri for the allow-cookie-forwarding flag 
        /// </summary>
        protected const string CLAIM_COOKIE_FORWARDING_CLAIM = "taf:claim:contentdelivery:webservice:client:allowedcookieforwarding";
        /// <summary>
        /// The claim uri to use for accessing the list of trigger types
        /// </summary>
        protected const string CLAIM_TRIGGERTYPES = "taf:claim:ambientdata:definedtriggertypes";
        /// <summary>
        /// The claim uri to use for a list of segments
        /// </summary>
        protected const string CLAIM_SEGMENTS = "taf:claim:audiencemanager:contact:segments";
        /// <summary>
        /// The claim uri to use for a list of contact keywords
        /// </summary>
        protected const string CLAIM_CONTACT_KEYWORDS = "taf:claim:audiencemanager:contact:keywords";

        /// <summary>
        /// Gets a formatted string containing all of the non-infrastructure
        /// Ambient Data attached to the current request.
        /// </summary>
        /// <param name="claimStore">The claim store containing the Ambient Data.</param>        
        /// <returns>A string with all of the non-infrastructure Ambient Data names and values.</returns>
        [Obsolete("Use the parameterless GetTriggers instead.")]
        public static string GetTriggers(ClaimStore claimStore)
        {
            // Returns an empty string rather than null when the store is missing or its inner
            // store is not set.
            if (!IsValidClaimStore(claimStore))
            {
                return string.Empty;
            }
            using (new Measurement(Measurement.GetCurrentMethodName()))
            {
                // Emits one key=value pair per value, so a key with two values repeats, e.g.
                // {am_segments: [1, 2]} becomes "am_segments=1&am_segments=2".
                var triggers = FilterTriggers(claimStore)
                    .SelectMany(entry => entry.Value, (entry, value) => entry.Key + "=" + value)
                    .ToList();
                return string.Join("&", triggers);
            }
        }

        /// <summary>
        /// Gets all of the non-infrastructure Ambient Data attached to the current request.
        /// </summary>
        public static IDictionary<string, List<string>> GetTriggers()
        {
            // Never returns null: with no current claim store the caller gets an empty dictionary.
            var claimStore = AmbientDataContext.CurrentClaimStore;
            return claimStore == null ? new Dictionary<string, List<string>>() : FilterTriggers(claimStore);
        }

        /// <summary>
        /// Keeps every claim that is not infrastructure and has a configured prefix, keyed by the
        /// prefixed parameter name, with its value flattened to strings.
        /// </summary>
        private static Dictionary<string, List<string>> FilterTriggers(ClaimStore claimStore)
        {
            var triggers = new Dictionary<string, List<string>>();

            if (!IsValidClaimStore(claimStore))
            {
                return triggers;
            }

            var claims = claimStore.GetAll();
            if (claims == null)
                return triggers;

            foreach (var claim in claims)
            {
                // All the claim constants are lowercase, so lowering the key makes the switch
                // below match regardless of the claim URI's casing.
                var uri = claim.Key.ToString().ToLowerInvariant();

                switch (uri)
                {
                    // Infrastructure Claims
                    // =======================================================================================
                    case CLAIM_REQUEST_URI:
                    case CLAIM_REQUEST_FULL_URL:
                    case CLAIM_REQUEST_HEADERS:
                    case CLAIM_RESPONSE_HEADERS:
                    case CLAIM_REQUEST_PARAMETERS:
                    case CLAIM_REQUEST_COOKIES:
                    case CLAIM_SERVER_VARIABLES:
                    case CLAIM_SESSION_ID:
                    case CLAIM_TRACKING_ID:
                    case CLAIM_SESSION_ATTRIBUTES:
                    case CLAIM_DEFAULT_COOKIE_CLAIM:
                    case CLAIM_COOKIE_FORWARDING_CLAIM:
                    case CLAIM_TRIGGERTYPES:
                        break;
                    default:
                        // determine a url-friendly name for the claim
                        var urlParam = GetUrlParamFromUri(claim.Key.ToString());
                        if (urlParam == null)
                        {
                            Logger.Write(TraceEventType.Verbose,
                                "There is no prefix defined for claim '{0}'; excluding it from the query.", claim.Key);
                            continue;
                        }

                        // get the value of the claim as a list of strings
                        List<string> claimValues;
                        // Segments and keywords arrive as Audience Manager XML and need their own
                        // XPath; every other claim uses the generic conversion.
                        switch (uri)
                        {
                            case CLAIM_SEGMENTS:
                                claimValues = ParseSegments(claim.Value);
                                break;
                            case CLAIM_CONTACT_KEYWORDS:
                                claimValues = ParseContactKeywords(claim.Value);
                                break;
                            default:
                                claimValues = GetClaimValues(claim.Value);
                                break;
                        }

                        // add it to the query
                        triggers.Add(urlParam, claimValues);
                        Logger.Write(TraceEventType.Verbose, "Added trigger to the query: {0}={1}", urlParam, string.Join(",", claimValues));
                        break;
                }
            }

            return triggers;
        }

        /// <summary>
        /// A store counts as usable only if its non-public instance field _claimStore exists and is
        /// non-null. If that field is renamed or removed, every store is rejected and no triggers
        /// are returned.
        /// </summary>
        private static bool IsValidClaimStore(ClaimStore claimStore)
        {
            if (claimStore == null)
            {
                return false;
            }

            var fieldInfo = claimStore.GetType().GetField("_claimStore", BindingFlags.Instance | BindingFlags.NonPublic);

            return (fieldInfo != null && fieldInfo.GetValue(claimStore) != null);
        }

        /// <summary>
        /// Splits the URI on ':' and looks up a prefix under the joined leading parts. For
        /// "taf:claim:audiencemanager:contact:segments" the key is
        /// "taf_claim_audiencemanager_contact"; with a configured prefix "am" the result is
        /// "am_segments". Returns null when there is no colon, no prefix, or a blank prefix.
        /// </summary>
        private static string GetUrlParamFromUri(string claimUri)
        {
            if (string.IsNullOrWhiteSpace(claimUri))
                return null;

            // The stack's top is the last segment. Enumerating a stack runs top-down, so Reverse
            // restores the original order of the remaining parts.
            var uportions = new Stack<string>(claimUri.Split(':'));
            string claimName = uportions.Pop();
            string prefixKey = string.Join("_", uportions.Reverse());

            if (!string.IsNullOrWhiteSpace(prefixKey))
            {
                string prefix = ConfigurationUtility.GetProperty("/Configuration/SmartTarget/AmbientData/Prefixes/" + prefixKey);

                if (!string.IsNullOrWhiteSpace(prefix))
                {
                    string param = prefix + "_" + claimName;
                    Logger.Write(TraceEventType.Verbose,
                        "Claim URI '{0}' has a configured prefix of '{1}'. Resulting trigger URL param is '{2}'.", claimUri, prefix, param);
                    return param;
                }
            }

            return null;
        }

        internal static List<string> ParseContactKeywords(object value)
        {
            return GetClaimValues(value, "/am:Keywords/am:Keyword");
        }

        internal static List<string> ParseSegments(object value)
        {
            return GetClaimValues(value, "/am:Segments/am:Segment/am:Id");
        }

        /// <summary>
        /// Without an XPath, a string is returned as a single item. With one, it is treated as XML
        /// and split into items.
        /// </summary>
        private static List<string> GetClaimValues(object value, string valuesXPath = null)
        {
            // null value
            if (value == null)
                return new List<string>();

            // string value (could be XML where we need to extract discrete items from the collection)
            var asString = value as string;
            if (asString != null)
            {
                if (!string.IsNullOrWhiteSpace(valuesXPath))
                {
                    // handle when the value is XML and we want to extract a collection of things from inside it
                    return GetValuesFromXml(asString, valuesXPath);
                }
                else
                {
                    // handle when the value is a string or a PublicationCatalogItem collection that was
                    // coerced into a string (*that's* why we don't have a specific PCI collection handler here).
                    return new List<string> { asString };
                }
            }

            // int value
            if (value is int)
                return new List<string> { ((int)value).ToString(System.Globalization.CultureInfo.InvariantCulture) };

            // bool value
            if (value is bool)
                return new List<string> { ((bool)value) ? "true" : "false" };

            // string collection value
            var asStringCollection = value as ICollection<string>;
            if (asStringCollection != null)
                return new List<string>(asStringCollection);

            // DateTime value
            if (value is DateTime)
            {
                var dt = (DateTime)value;

                // The DateTime converts implicitly to DateTimeOffset. A Utc kind gets offset
                // +00:00, while Local and Unspecified get the machine's local offset.
                return new List<string> { DateTimeConverters.DateToExtendedIso8601(dt) };
            }

            return new List<string> { value.ToString() };
        }

        /// <summary>
        /// Returns an empty list for blank input, malformed XML, or an XPath error, and drops
        /// elements whose text is blank.
        /// </summary>
        private static List<string> GetValuesFromXml(string xml, string xpath)
        {
            if (string.IsNullOrWhiteSpace(xml))
                return new List<string>();

            try
            {
                var document = XDocument.Parse(xml);
                var nameTable = new System.Xml.NameTable();
                var ns = new System.Xml.XmlNamespaceManager(nameTable);
                // The XPaths use the "am" prefix, so it must be bound to this namespace or no
                // elements match.
                ns.AddNamespace("am", "http://www.tridion.com/AudienceManager/2015");

                return document.XPathSelectElements(xpath, ns)
                    .Where(node => node != null && !string.IsNullOrWhiteSpace(node.Value))
                    .Select(node => node.Value)
                    .ToList();
            }
            catch (Exception)
            {
                // discard it - the XML was invalid
                return new List<string>();
            }
        }
    }
}
