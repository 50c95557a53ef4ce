/*
 * Packs the eight fields of one experiment view into a single pipe-delimited string, rebuilds them
 * from it, and copies them onto the service proxy type. Serialize shortens each TCM URI to its
 * item ID number and escapes the pipe inside InstanceId and Region. Deserialize needs exactly
 * eight parts and rebuilds the Publication URI first, then uses its item ID as the publication of
 * the page, component and template URIs. Bad IDs are logged as warnings and give null rather than
 * an exception, but a non-numeric chosen variant still throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Tridion.SmartTarget.Utils;
using Garletor.Web.Experience.Logging;
using System.Diagnostics;

namespace Tridion.SmartTarget.Analytics
{
    public class ExperimentDimensions
    {
        /// <summary>
        /// Field delimiter of the serialized form. A pipe inside an escaped field is written as the
        /// entity below, so it cannot split the string.
        /// </summary>
        protected const string Separator = "|";
        protected const string SeparatorEscapeValue = "&#124;";

        public string ExperimentId { get; set; }
        public string InstanceId { get; set; }
        public string PublicationId { get; set; }
        public string PageId { get; set; }
        public string Region { get; set; }
        public string ComponentId { get; set; }
        public string ComponentTemplateId { get; set; }
        public int ChosenVariant { get; set; }

        public string Serialize()
        {
            // Deserialize reads these fields by position in this order: 0 experiment, 1 instance,
            // 2 publication, 3 page, 4 region, 5 component, 6 template, 7 variant.
            List<string> props = new List<string>
                                     {
                                         ExperimentId,
                                         EscapeSeparator(InstanceId),
                                         GetItemIdPart(PublicationId),                                        
                                         GetItemIdPart(PageId),
                                         EscapeSeparator(Region),
                                         GetItemIdPart(ComponentId),
                                         GetItemIdPart(ComponentTemplateId),
                                         ChosenVariant.ToString(CultureInfo.InvariantCulture)
                                     };
            // Null entries become empty strings in the join, so a missing page gives e.g.
            // "exp|inst|5||main|34|56|2".
            return String.Join(Separator, props);
        }

        public static ExperimentDimensions Deserialize(string serializedData)
        {
            if (!string.IsNullOrWhiteSpace(serializedData))
            {
                string[] values = serializedData.Split(Separator.ToCharArray());
                // Any other part count returns null without logging anything.
                if (values.Length == 8)
                {
                    // The Publication ID is needed to create other TCM URIs - don't proceed without it.
                    TcmUri publicationUri = GetTcmUriFromParts(0, values[2].Trim(), (int) ItemType.Publication);
                    if (publicationUri == null)
                    {
                        Logger.Write(TraceEventType.Warning, "Failed to deserialize Experiment Dimensions as the Publication URI was not present: {0}", serializedData);
                        return null;
                    }
                    // Page, component and template URIs reuse the publication's item ID. For
                    // "exp|inst|5|12|main|34|56|2", the page is built from (5, 12, Page).
                    // InstanceId is unescaped without trimming, while the other parts are trimmed.
                    // A non-numeric variant makes Convert.ToInt32 throw FormatException out of
                    // this method.
                    return new ExperimentDimensions
                               {
                                   ExperimentId = values[0].Trim(),
                                   InstanceId = UnescapeSeparator(values[1]),
                                   PublicationId = publicationUri.ToString(),
                                   PageId = (string)GetTcmUriFromParts(publicationUri.ItemId, values[3].Trim(), (int)ItemType.Page),
                                   Region = UnescapeSeparator(values[4].Trim()),
                                   ComponentId = (string)GetTcmUriFromParts(publicationUri.ItemId, values[5].Trim(), (int)ItemType.Component),
                                   ComponentTemplateId = (string)GetTcmUriFromParts(publicationUri.ItemId, values[6].Trim(), (int)ItemType.ComponentTemplate),                                   
                                   ChosenVariant = Convert.ToInt32(values[7].Trim())
                               };
                }
            }
            return null;
        }

        /// <summary>
        /// Logs a warning and returns null when itemId is not a usable int. An empty field throws
        /// FormatException, and a number beyond Int32 throws OverflowException.
        /// ArgumentOutOfRangeException is caught the same way.
        /// </summary>
        protected static TcmUri GetTcmUriFromParts(int publicationId, string itemId, int itemType)
        {
            try
            {
                int id = Convert.ToInt32(itemId);
                return new TcmUri(publicationId, id, itemType);
            }
            catch (FormatException)
            {
                // Ignore
            }
            catch (OverflowException)
            {
                // Ignore
            }
            catch (ArgumentOutOfRangeException)
            {
                // Ignore
            }
            Logger.Write(TraceEventType.Warning, "Failed to deserialize Experiment Dimensions. '{0}' is not a valid item ID.", itemId);
            return null;
        }

        /// <summary>
        /// Null or whitespace-only values pass through unchanged; "a|b" becomes "a&amp;#124;b".
        /// </summary>
        protected static string EscapeSeparator(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            return value.Replace(Separator, SeparatorEscapeValue);
        }

        /// <summary>
        /// Reverse of EscapeSeparator, applied by Deserialize to InstanceId and Region.
        /// </summary>
        protected static string UnescapeSeparator(string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return value;
            }
            return value.Replace(SeparatorEscapeValue, Separator);
        }

        /// <summary>
        /// Gives null for empty or invalid URIs, and an empty string if the constructor still
        /// throws ArgumentException. Both end up as an empty field after the join.
        /// </summary>
        protected static string GetItemIdPart(string itemUri)
        {
            if (string.IsNullOrWhiteSpace(itemUri) || !TcmUri.IsValid(itemUri))
            {
                return null;
            }
            try
            {
                TcmUri uri = new TcmUri(itemUri);
                return uri.ItemId.ToString(CultureInfo.InvariantCulture);
            }
            catch (ArgumentException)
            {
                Logger.Write(TraceEventType.Warning, "Failed to serialize Experiment Dimensions. '{0}' is not a valid item URI.", itemUri);
                // Ignore
            }
            return "";
        }

        /// <summary>
        /// Copies each field into the proxy class of the same name, which the fully qualified name
        /// keeps apart from this type.
        /// </summary>
        internal Garletor.Web.Experience.Client.Proxies.ExperimentDimensions ToProxy()
        {
            return new Garletor.Web.Experience.Client.Proxies.ExperimentDimensions
            {
                ExperimentId = this.ExperimentId,
                ChosenVariant = this.ChosenVariant,
                ComponentId = this.ComponentId,
                ComponentTemplateId = this.ComponentTemplateId,
                InstanceId = this.InstanceId,
                PageId = this.PageId,
                PublicationId = this.PublicationId,
                Region = this.Region
            };
        }
    }
}
