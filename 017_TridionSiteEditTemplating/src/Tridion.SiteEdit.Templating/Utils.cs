/*
 * Static helpers shared by the templating code: they read template parameters with fallbacks,
 * decide whether the current publishing target has XPM enabled, find the CM environment's website
 * root through the Topology Manager client, and escape text for embedding in HTML comments.
 * IsPublishTargetXPMEnabled chooses between two checks. A target whose first target type has a
 * business process type is judged by that type's preview capability for the item's publication.
 * Any other target is judged by SiteEdit application data stored on the publication target. The
 * environment ID and the XML namespace manager are kept in static fields shared by every caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Tridion.ContentManager;
using Tridion.ContentManager.CommunicationManagement;
using Tridion.ContentManager.ContentManagement;
using Tridion.ContentManager.Templating;
using Tridion.Logging;
using Tridion.TopologyManager.Client;

namespace Tridion.SiteEdit.Templating
{
    internal static class Utils
    {
        public const string SiteEditApplicationId = "SiteEdit";
        public const string SiteEditProcessedTagAttribute = "SiteEditProcessed";
        public const string SiteEditComponentTitleTag = "SiteEditComponentTitle";
        public const string SiteEditIsQueryBasedAttribute = "isQueryBased";
        public const string SiteEditXPathAttribute = "xPath";
        
        private const string ParameterCPHtmlTag = "CPHtmlTag";
        private const string ParameterFieldHtmlTag = "FieldHtmlTag";
        private const string DefaultHtmlTag = "span";

        /// <summary>
        /// Read once when the class is first used; if the variable is unset it is null, no
        /// environment matches it, and GetCmEnvironmentWebsiteUrl returns null.
        /// </summary>
        private static readonly string _cmEnvironmentId = Environment.GetEnvironmentVariable("TRIDION_CM_ENVIRONMENT_ID");
        /// <summary>
        /// Captures a double quote or a backslash, so EscapeForHtmlComment can prefix it with a
        /// backslash.
        /// </summary>
        private static readonly Regex _jsonRegex = new Regex(@"([\""\\])", RegexOptions.Compiled);
        /// <summary>
        /// Splits "metadata", in any case, into two groups so the replacement can put a backslash
        /// between them: "Metadata" becomes "M\etadata".
        /// </summary>
        private static readonly Regex _metadataRegex = new Regex(@"(m)(etadata)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        /// <summary>
        /// Created on first use by GetSENamespaceManager and reused afterwards.
        /// </summary>
        private static XmlNamespaceManager _ns = null;
        
        public static string GetComponentPresentationHtmlTag(Package _package)
        {
            using (Tracer.GetTracer().StartTrace(_package))
            {
                // Falls back to "span" when CPHtmlTag is missing or empty; GetFieldHtmlTag does
                // the same for FieldHtmlTag.
                return GetTemplateParameter(ParameterCPHtmlTag, DefaultHtmlTag, _package);
            }
        }

        public static string GetFieldHtmlTag(Package _package)
        {
            using (Tracer.GetTracer().StartTrace(_package))
            {
                return GetTemplateParameter(ParameterFieldHtmlTag, DefaultHtmlTag, _package);
            }
        }

        public static string GetCmEnvironmentWebsiteUrl()
        {
            using (Tracer.GetTracer().StartTrace())
            {
                // Calls the Topology Manager with the process's default credentials and loads
                // every CM environment before searching them.
                TopologyManagerClient topologyManager = new TopologyManagerClient { Credentials = System.Net.CredentialCache.DefaultCredentials };
                // See http://msdn.microsoft.com/en-us/library/system.net.credentialcache.defaultcredentials.aspx about setting Credentials in .NET
                List<CmEnvironmentData> cmEnvironments = topologyManager.CmEnvironments.ToList();
                foreach (CmEnvironmentData cmEnvironment in cmEnvironments)
                {
                    // Matching is by exact ID against TRIDION_CM_ENVIRONMENT_ID; the first match
                    // wins, and its WebsiteRootUrl gets a trailing "/" if it lacks one.
                    if (cmEnvironment.Id.Equals(_cmEnvironmentId))
                    {
                        string cmEnvUrl = cmEnvironment.WebsiteRootUrl;
                        if (!cmEnvUrl.EndsWith("/"))
                        {
                            cmEnvUrl += "/";
                        }
                        return cmEnvUrl;
                    }
                }
                // No matching environment gives null, which GetSiteEditUrl treats as no URL.
                return null;
            }
        }

        public static TargetType GetTargetType(PublishingContext publishingContext)
        {
            using (Tracer.GetTracer().StartTrace(publishingContext))
            {
                PublicationTarget publicationTarget = publishingContext.PublicationTarget;
                // Only the first target type counts; the result is null when there is no
                // PublicationTarget or when it has no target types.
                TargetType targetType = (publicationTarget != null) ? publicationTarget.TargetTypes.FirstOrDefault() : null;
                return targetType;
            }
        }

        public static bool IsUsingTopologyManager(PublishingContext publishingContext)
        {
            using (Tracer.GetTracer().StartTrace(publishingContext))
            {
                bool result = false;
                TargetType targetType = GetTargetType(publishingContext);
                // A non-null BusinessProcessType on that first type is what marks the target as
                // topology-managed.
                if (targetType != null && targetType.BusinessProcessType != null)
                {
                    // Topology Manager and PublicationTarget.TargetType.XPMEnabled are in use.
                    result = true;
                }
                return result;
            }
        }

        private static bool IsPublicationTargetXPMEnabled(PublicationTarget publicationTarget)
        {
            using (Tracer.GetTracer().StartTrace(publicationTarget))
            {
                bool result = false;
                if (publicationTarget != null)
                {
                    // The configuration is stored as application data under the "SiteEdit" ID; if
                    // none is stored, the result stays false.
                    ApplicationData applicationData = publicationTarget.LoadApplicationData(SiteEditApplicationId);
                    if (applicationData != null)
                    {
                        ApplicationDataAdapter dataAdapter = new ApplicationDataAdapter(applicationData);
                        XmlElement configuration = dataAdapter.GetAs<XmlElement>();
                        // The XPath requires the root element itself to be se:configuration, with
                        // a se:PublicationTarget child whose se:EnableSiteEdit text is exactly
                        // "true"; "True" or a missing element leaves the result false.
                        if (configuration != null && configuration.SelectSingleNode("self::se:configuration/se:PublicationTarget[se:EnableSiteEdit = 'true']", GetSENamespaceManager()) != null)
                        {
                            result = true;
                        }
                    }
                }

                return result;
            }
        }

        public static bool IsTargetTypeXPMEnabled(PublishingContext publishingContext)
        {
            using (Tracer.GetTracer().StartTrace(publishingContext))
            {
                bool result = false;
                TargetType targetType = GetTargetType(publishingContext);
                if (targetType != null)
                {
                    // Items that aren't repository-local objects yield false; for the rest, the
                    // result is the target type's preview capability for the item's context
                    // publication.
                    RepositoryLocalObject itemOnPublication = publishingContext.ResolvedItem.Item as RepositoryLocalObject;
                    if (itemOnPublication != null)
                    {
                        Publication publication = (Publication)itemOnPublication.ContextRepository;
                        if (targetType.IsPreviewCapable(publication))
                        {
                            result = true;
                        }
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Checks if PublicationTarget of the publishing context has XPM enabled in its configuration.
        /// </summary>
        public static bool IsPublishTargetXPMEnabled(PublishingContext publishingContext)
        {
            using (Tracer.GetTracer().StartTrace(publishingContext))
            {
                bool result = false;
                // The same topology test as GetSiteEditUrl picks the check, so both agree on which
                // configuration source applies.
                if (IsUsingTopologyManager(publishingContext))
                {
                    result = IsTargetTypeXPMEnabled(publishingContext);
                }
                else
                {
                    result = IsPublicationTargetXPMEnabled(publishingContext.PublicationTarget);
                }

                return result;
            }
        }

        /// <summary>
        /// Gets a value of the specified parameter.
        /// </summary>
        /// <param name="name">The parameter name</param>
        /// <param name="defaultValue">A value that is returned if the parameter is not found or is empty</param>
        /// <param name="package">The package</param>
        /// <returns>The parameter value</returns>
        public static string GetTemplateParameter(string name, string defaultValue, Package package)
        {
            using (Tracer.GetTracer().StartTrace(name, defaultValue, package))
            {
                // A missing value and an empty string both fall back to defaultValue.
                string result = package.GetValue(name);
                if (String.IsNullOrEmpty(result))
                {
                    result = defaultValue;
                }

                return result;
            }
        }

        /// <summary>
        /// Escapes some characters in 'text' with "\" prefix
        /// </summary>
        /// <param name="text">The text to escape</param>
        /// <returns>The escaped content</returns>
        public static string EscapeForHtmlComment(string text)
        {
            using (Tracer.GetTracer().StartTrace(text))
            {
                // Quotes and backslashes are escaped first, so the backslashes added for control
                // characters afterwards are not doubled: a"b becomes a\"b, and a newline becomes
                // the two characters \n.
                string wellFormedString = _jsonRegex.Replace(text, @"\$1");
                wellFormedString = wellFormedString.Replace("\n", "\\n");
                wellFormedString = wellFormedString.Replace("\r", "\\r");
                wellFormedString = wellFormedString.Replace("\f", "\\f");
                wellFormedString = wellFormedString.Replace("\t", "\\t");
                wellFormedString = wellFormedString.Replace("\b", "\\b");
                wellFormedString = _metadataRegex.Replace(wellFormedString, @"$1\$2");
                // Done last, so "-->" becomes "--\>" and the text cannot close the surrounding
                // comment early.
                wellFormedString = wellFormedString.Replace("-->", @"--\>");

                return wellFormedString;
            }
        }

        public static string GetAttributeValue(IDictionary<string, string> attributes, string name, string defaultValue)
        {
            using (Tracer.GetTracer().StartTrace(attributes, name, defaultValue))
            {
                string value;
                // Only an absent key uses the default; a key that is present with a null value
                // returns null.
                if (!attributes.TryGetValue(name, out value))
                {
                    value = defaultValue;
                }

                return value;
            }
        }

        private static XmlNamespaceManager GetSENamespaceManager()
        {
            using (Tracer.GetTracer().StartTrace())
            {
                // Built on first call with the "se" and "xlink" prefixes used by the configuration
                // XPath, and reused after that.
                if (_ns == null)
                {
                    _ns = new XmlNamespaceManager(new NameTable());
                    _ns.AddNamespace("se", "http://www.sdltridion.com/2011/SiteEdit");
                    _ns.AddNamespace("xlink", "http://www.w3.org/1999/xlink");
                }
                return _ns;
            }
        }
    }
}
