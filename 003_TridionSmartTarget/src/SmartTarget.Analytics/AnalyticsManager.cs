/*
 * Sends experiment view and conversion events through the proxy client, and rewrites anchor links
 * in variant markup so they pass through a tracking redirect URL. AddTrackingToLinks stores the
 * dimensions and the redirect base in instance fields for the length of a Regex.Replace call. The
 * per-match callback GetLinkReplacement reads those fields, and they are cleared once Replace
 * returns.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Garletor.Web.Experience.Client;
using Garletor.Web.Experience.Logging;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Analytics
{

    public class AnalyticsManager
    {
        protected ExperimentDimensions _dimensions;
        protected string _baseUrl;

        /// <summary>
        /// Track an experiment view
        /// </summary>
        /// <param name="experimentDimensions"></param>
        /// <param name="metaData"></param>
        public void TrackView(ExperimentDimensions experimentDimensions, AnalyticsMetaData metaData)
        {
            // Dimensions are required; null metadata is passed on to the client as null.
            Check.NotNull(experimentDimensions, nameof(experimentDimensions));

            // A new client is created for every call.
            ExperienceOptimizationClient client = new ExperienceOptimizationClient();
            client.TrackView(experimentDimensions.ToProxy(), metaData?.ToProxy());
        }

        /// <summary>
        /// Track an experiment conversion
        /// </summary>
        /// <param name="experimentDimensions"></param>
        /// <param name="metaData"></param>
        public void TrackConversion(ExperimentDimensions experimentDimensions, AnalyticsMetaData metaData)
        {
            Check.NotNull(experimentDimensions, nameof(experimentDimensions));

            ExperienceOptimizationClient client = new ExperienceOptimizationClient();
            client.TrackConversion(experimentDimensions.ToProxy(), metaData?.ToProxy());
        }

        /// <summary>
        /// Parses HTML markup and adds Analytics to any links.
        /// </summary>
        /// <returns>Modified markup</returns>
        public string AddTrackingToLinks(string existingMarkup, ExperimentDimensions experimentDimensions, AnalyticsMetaData metaData)
        {
            // Falls back to "/redirect/" when the setting is absent; a blank setting turns link
            // rewriting off and returns the markup untouched.
            var baseUrl = ConfigurationUtility.GetSetting("/Configuration/SmartTarget/Analytics/@trackingRedirectUrl", "/redirect/");
            if (string.IsNullOrWhiteSpace(baseUrl))
            {
                return existingMarkup;
            }
            _dimensions = experimentDimensions;
            _baseUrl = baseUrl;

            // Find all the links
            var r = new Regex("(<a[^>]*[\\s]+href=)([\"'])((?:\\\\\\2|.)*?)\\2");
            // Group 1 is the opening tag text up to "href=", group 2 the opening quote, and group
            // 3 the URL read lazily up to the same quote, where a backslash-escaped quote does not
            // end it.
            string modifiedMarkup = r.Replace(existingMarkup, GetLinkReplacement);
            Logger.Write(TraceEventType.Verbose, "Added tracking to all links within the Experiment variant.");
            // Cleared so the instance does not keep the last dimensions after the call.
            _dimensions = null;
            _baseUrl = null;
            return modifiedMarkup;
        }

        private string GetLinkReplacement(Match match)
        {
            // Default output is the value that was matched
            string result = match.Value;
            if (match.Groups.Count < 4)
            {
                // No match, return the original value
                return result;
            }

            var urlValue = match.Groups[3].Value;
            // Links that start with '#' stay on the page and are left as they are.
            if (urlValue.StartsWith("#"))
            {
                // Don't track anchors
                return result;
            }

            var param = new TrackingUrlParameter(urlValue) { Dimensions = _dimensions };
            var serializedData = param.Serialize();
            // If the dimensions serialize to nothing, the link is left unchanged.
            if (string.IsNullOrWhiteSpace(serializedData))
            {
                return result;
            }

           var urlParts = new List<string>
           {
                "url=" + ParamHelper.UrlEncode(urlValue),
                "data=" + ParamHelper.UrlEncode(serializedData)
           };
            // Example: base "/redirect/" gives "/redirect/?url=" plus the encoded href, then
            // "&data=" plus the encoded dimensions.
            result = _baseUrl + "?" + string.Join("&", urlParts);
            // Redirect URLs longer than 2083 characters leave the link as it was and log a warning
            // instead.
            if(result.Length > 2083)
            {
                Logger.Write(TraceEventType.Warning, $"Unable to track Experiment link as the resulting URL was bigger than the allowed maximum of {2083} characters. Dimensions: {_dimensions}");
                return match.Value;
            }

            var beforeHref = match.Groups[1].Value;
            var quote = match.Groups[2].Value;

            // Rebuilds only the matched part with the original prefix and quote, so the rest of
            // the tag after the closing quote is kept.
            return beforeHref + quote + result + quote;
        }
    }

}
