/*
 * Turns a published page into one that can be edited inline, but only when the publishing target
 * has XPM enabled and the resolved item is a Page. Transform checks those conditions and stores
 * the engine and package in instance fields, which the page-settings, URL and region helpers read,
 * so it must run before any of them. ActivateSiteEditOnPage builds a snippet from a page-settings
 * HTML comment and a bootstrap script tag. It also rewrites "Start Region" comments whose path
 * names a region of the page, adding that region's type and occurrence constraints. The snippet
 * then goes in place of a marker comment, or before the closing body or html tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Tridion.ContentManager;
using Tridion.ContentManager.CommunicationManagement;
using Tridion.ContentManager.CommunicationManagement.Extensions;
using Tridion.ContentManager.CommunicationManagement.Regions;
using Tridion.ContentManager.ContentManagement;
using Tridion.ContentManager.Templating;
using Tridion.ContentManager.Templating.Assembly;
using Tridion.Logging;

namespace Tridion.SiteEdit.Templating
{
    /// <summary>
    /// Opens up the page for inline editing when a page is published.
    /// </summary>
    [TcmTemplateTitle("Enable inline editing for Page")]
    [TcmTemplateParameterSchema("resource:Tridion.SiteEdit.Templating.ParameterSchemas.EnableUI.xsd", "EnableUI.html")]
    public class EnableUI : ITemplate
    {
        #region Fields
        private static readonly TemplatingLogger _log = TemplatingLogger.GetLogger(typeof(EnableUI));

        /// <summary>
        /// Set by Transform just before ActivateSiteEditOnPage; GeneratePageSettings,
        /// GetSiteEditUrl, GetBootstrapScript and ExtendMarkupWithRegionContraints read it, so
        /// those helpers only work during a Transform call.
        /// </summary>
        private Engine _engine;
        /// <summary>
        /// Read by GetSiteEditUrl to look up the SiteEditURL template parameter.
        /// </summary>
        private Package _package;
        /// <summary>
        /// When the output contains this exact comment, its first occurrence is replaced by the
        /// snippet; an empty snippet simply removes the marker.
        /// </summary>
        private const string InjectLocationMarker = "<!--SITE_EDIT_INIT-->";
        private static readonly string[] RelevantTcdlTags = new[] { "ComponentPresentation", Utils.SiteEditComponentTitleTag };
        #endregion

        #region ITemplate Members

        /// <summary>
        /// Transforms the page, if PublicationTarget for the engine is having XPM enabled.
        /// </summary>
        /// <param name="engine">The engine</param>
        /// <param name="package">The package</param>
        public void Transform(Engine engine, Package package)
        {
            using (Tracer.GetTracer().StartTrace(engine, package))
            {
                PublishingContext publishingContext = engine.PublishingContext;
                // Targets without XPM leave the package untouched.
                if (Utils.IsPublishTargetXPMEnabled(publishingContext))
                {
                    Item item = package.GetByName("Output");
                    if (item == null)
                    {
                        // This building block has to run after another one has put an "Output"
                        // item in the package; without it the transform stops with this exception.
                        throw new Exception(String.Format("\"{0}\" item is not found in the package. Make sure this Template Building Block is executed after \"{0}\" has been created.", "Output"));
                    }

                    _engine = engine;
                    _package = package;
                    // The resolved item's ID decides the item type; items other than Pages pass
                    // through unchanged.
                    TcmUri pageUri = publishingContext.ResolvedItem.Item.Id;
                    if (pageUri.ItemType == ItemType.Page)
                    {
                        // Inject page settings and SiteEdit initialization block.
                        ActivateSiteEditOnPage(item, pageUri);
                    }
                }
            }
        }

        private void ActivateSiteEditOnPage(Item item, TcmUri pageUri)
        {
            using (Tracer.GetTracer().StartTrace(item, pageUri))
            {
                string content = item.GetAsString();

                // Generate page settings JSON.
                string pageSettings = GeneratePageSettings(pageUri);
                // Generate Bootstrap HTML.
                string bootstrapScript = GetBootstrapScript();
                // Generate HTML snippet to be injected into the page.
                string snippet;
                // Either part alone still yields a snippet joined by a newline, so settings with
                // no bootstrap URL give the settings comment followed by "\n".
                if (!String.IsNullOrEmpty(pageSettings) || !String.IsNullOrEmpty(bootstrapScript))
                {
                    snippet = pageSettings + "\n" + bootstrapScript;
                }
                else
                {
                    snippet = "";
                }

                // Extend markup with Region constraints
                ExtendMarkupWithRegionContraints(ref content, pageUri);

                int indexOfInjectLocationMarker = content.IndexOf(InjectLocationMarker);
                if (indexOfInjectLocationMarker > -1)
                {
                    int indexAfter = indexOfInjectLocationMarker + InjectLocationMarker.Length;
                    // Text before the marker, then the snippet, then text after the marker; this
                    // rewritten content also carries the region changes.
                    item.SetAsString(content.Substring(0, indexOfInjectLocationMarker) + snippet + content.Substring(indexAfter));
                    _log.Debug("Replaced \"<!--SITE_EDIT_INIT-->\" with the SiteEdit initialization block.");
                }
                else if (!String.IsNullOrEmpty(snippet))
                {
                    // The insertion point falls back from the first case-insensitive </body> to
                    // </html> and then to the very end, so the snippet lands inside the body
                    // whenever a body tag exists.
                    int insertPos = content.IndexOf("</body>", StringComparison.InvariantCultureIgnoreCase);
                    if (insertPos < 0)
                    {
                        insertPos = content.IndexOf("</html>", StringComparison.InvariantCultureIgnoreCase);
                        if (insertPos < 0)
                        {
                            insertPos = content.Length;
                        }
                    }

                    item.SetAsString(content.Insert(insertPos, snippet));
                    _log.Debug("Added the SiteEdit initialization block at the end of the page.");
                }
            }
        }

        /// <summary>
        /// Generates page settings markup.
        /// </summary>
        private string GeneratePageSettings(TcmUri pageUri)
        {
            using (Tracer.GetTracer().StartTrace(pageUri))
            {
                // A null or UriNull page URI yields an empty string, so no settings comment is
                // emitted.
                if (pageUri != null && !TcmUri.UriNull.Equals(pageUri))
                {
                    StringBuilder pageSettingsSB = new StringBuilder();
                    // Doubled braces are literal in AppendFormat; this opens the comment with a
                    // JSON-like object whose first member is the versionless page ID.
                    pageSettingsSB.AppendFormat(@"<!-- Page Settings: {{""PageID"":""{0}""", pageUri.GetVersionlessUri());

                    // If the object can't be loaded as a Page, only PageID is written and a
                    // warning is logged, but the object and comment are still closed below.
                    Page page = _engine.GetObject(pageUri) as Page;
                    if (page != null)
                    {
                        // Revision dates are written as sortable local timestamps, with no time
                        // zone.
                        pageSettingsSB.AppendFormat(@",""PageModified"":""{0}"",""PageTemplateID"":""{1}"",""PageTemplateModified"":""{2}""", page.RevisionDate.ToString("yyyy-MM-ddTHH:mm:ss"), page.PageTemplate.Id, page.PageTemplate.RevisionDate.ToString("yyyy-MM-ddTHH:mm:ss"));

                        Schema regionSchema = page.RegionSchema;
                        // With a region schema, allowed types and occurrences come from its
                        // constraints; without one, the same wildcard defaults are written, so a
                        // loaded page always carries both allowedComponentTypes and minOccurs.
                        if (regionSchema != null)
                        {
                            IList<ComponentPresentationConstraint> constraints = regionSchema.RegionDefinition.ComponentPresentationConstraints;

                            // Allowed Types
                            string allowedTypesString = GetMarkupForTypeConstraints(constraints);
                            pageSettingsSB.Append(allowedTypesString);

                            // Occurrences
                            string occurrencesString = GetMarkupForOccurrenceConstraint(constraints);
                            pageSettingsSB.Append(occurrencesString);
                        }
                        else
                        {
                            // Default values
                            pageSettingsSB.Append(@", allowedComponentTypes: [{schema: ""*"", template: ""*""}], minOccurs: 0");
                        }
                    }
                    else
                    {
                        _log.Warning("Unable to access page " + (string)pageUri);
                    }

                    pageSettingsSB.Append(@"} -->");

                    return pageSettingsSB.ToString();
                }

                return "";
            }
        }

        /// <summary>
        /// Building SiteEdit.dll URL:
        /// 1) use the value of 'SiteEditURL' parameter if it is set
        /// 2) otherwise, assume SiteEdit is located in the Website folder of the CM environment the publishing process is running on
        /// Sample: http://localhost:81/GARLETOR%20Web/WebUI/Editors/SiteEdit/
        /// </summary>
        /// <returns>The SiteEdit URL</returns>
        private string GetSiteEditUrl()
        {
            using (Tracer.GetTracer().StartTrace())
            {
                string siteEditRoot = null;

                PublishingContext publishingContext = _engine.PublishingContext;

                // An explicit SiteEditURL parameter wins over the topology lookup; an empty value
                // counts as unset because the default passed is null.
                string siteEditUrl = Utils.GetTemplateParameter("SiteEditURL", null, _package);
                if (!String.IsNullOrEmpty(siteEditUrl))
                {
                    // Adds a trailing slash, so "editors/SiteEdit" becomes "editors/SiteEdit/" and
                    // the bootstrap path can be appended directly.
                    if (!siteEditUrl.EndsWith("/"))
                    {
                        siteEditUrl += "/";
                    }

                    siteEditRoot = siteEditUrl;
                }
                else if (Utils.IsUsingTopologyManager(publishingContext))
                {
                    string cmEnvWebsiteUrl = Utils.GetCmEnvironmentWebsiteUrl();
                    if (!String.IsNullOrEmpty(cmEnvWebsiteUrl))
                    {
                        // GetCmEnvironmentWebsiteUrl already ends its result with "/", so the
                        // editor path is appended as is.
                        siteEditRoot = cmEnvWebsiteUrl + "WebUI/Editors/SiteEdit/";
                    }
                }

                return siteEditRoot;
            }
        }

        /// <summary>
        /// Generates bootstrap script.
        /// </summary>
        private string GetBootstrapScript()
        {
            using (Tracer.GetTracer().StartTrace())
            {
                // Insert Bootstrap script.
                string siteEditUrl = GetSiteEditUrl();
                // A null or empty URL from either source produces no script, only a warning and an
                // empty string.
                if (!String.IsNullOrEmpty(siteEditUrl))
                {
                    const string bootstrapScriptFormat = @"<script type=""text/javascript"" language=""javascript"" defer=""defer"" src=""{0}Views/Bootstrap/Bootstrap.aspx?mode=js"" id=""tridion.siteedit""></script>";
                    string bootstrapScript = String.Format(bootstrapScriptFormat, siteEditUrl);

                    // With a PublicationTarget the live script tag is returned; with none, the tag
                    // is wrapped in an HTML comment so the browser doesn't load it.
                    if (_engine.PublishingContext.PublicationTarget != null)
                    {
                        return bootstrapScript;
                    }

                    _log.Debug("Bootstrap script commented out for preview:.");
                    return "<!-- Bootstrap script commented out for preview: " + bootstrapScript + "-->";
                }
                _log.Warning("'SiteEditURL' parameter is not specified. No bootstrap script was inserted.");

                return "";
            }
        }

        /// <summary>
        /// Builds the allowedComponentTypes fragment, leading comma included, from every
        /// TypeConstraint; a missing schema or template becomes "*". For example, one constraint
        /// with schema S and no template gives `, allowedComponentTypes: [{schema: "S", template:
        /// "*"}]`. Other constraint kinds are ignored, and with no TypeConstraint a single wildcard
        /// entry is returned.
        /// </summary>
        private string GetMarkupForTypeConstraints(IList<ComponentPresentationConstraint> constraints)
        {
            List<TypeConstraint> allowedTypeConstraints = constraints.OfType<TypeConstraint>().ToList();
            if (allowedTypeConstraints.Any())
            {
                List<string> allowedTypeStrings = new List<string>(allowedTypeConstraints.Count);
                foreach (TypeConstraint allowedTypeConstraint in allowedTypeConstraints)
                {
                    string s = "{schema: ";
                    s += allowedTypeConstraint.BasedOnSchema != null
                        ? String.Format(@"""{0}"", ", allowedTypeConstraint.BasedOnSchema.Id)
                        : @"""*"", ";
                    s += allowedTypeConstraint.BasedOnComponentTemplate != null
                        ? String.Format(@"template: ""{0}""{1}", allowedTypeConstraint.BasedOnComponentTemplate.Id, '}')
                        : @"template: ""*""}";
                    allowedTypeStrings.Add(s);
                }

                return @", allowedComponentTypes: [" + String.Join(", ", allowedTypeStrings) + @"]";
            }

            // We must return some values to prevent issues in SiteEdit
            return @", allowedComponentTypes: [{schema: ""*"", template: ""*""}]";
        }

        /// <summary>
        /// Uses only the first OccurrenceConstraint. Min 1 and max 3 give ", minOccurs: 1,
        /// maxOccurs: 3"; a MaxOccurs of -1 leaves maxOccurs out; no constraint at all gives ",
        /// minOccurs: 0".
        /// </summary>
        private string GetMarkupForOccurrenceConstraint(IList<ComponentPresentationConstraint> constraints)
        {
            OccurrenceConstraint occurrenceConstraint = constraints.OfType<OccurrenceConstraint>().FirstOrDefault();
            if (occurrenceConstraint != null)
            {
                if (occurrenceConstraint.MaxOccurs == -1)
                {
                    return String.Format(@", minOccurs: {0}", occurrenceConstraint.MinOccurs);
                }
                else
                {
                    return String.Format(@", minOccurs: {0}, maxOccurs: {1}", occurrenceConstraint.MinOccurs, occurrenceConstraint.MaxOccurs);
                }
            }

            // We must return some values to prevent issues in SiteEdit
            return @", minOccurs: 0";
        }

        /// <summary>
        /// Rewrites region comments in html in place through the ref parameter. A comment stays
        /// unchanged when the page can't be loaded, its JSON holds anything but path or path plus
        /// title, the page has no regions, or the path names no region with a schema.
        /// </summary>
        private void ExtendMarkupWithRegionContraints(ref string html, TcmUri pageUri)
        {
            Page page = null;
            if (pageUri != null && !TcmUri.UriNull.Equals(pageUri))
            {
                page = _engine.GetObject(pageUri) as Page;
            }

            // Each match must sit on one line because "." excludes newlines, and the greedy group
            // runs to the last whitespace-plus-"-->" on that line.
            Regex regex = new Regex(@"<!--\s+Start\s+Region:\s+(.+)\s+-->", RegexOptions.Compiled);
            // NextMatch keeps scanning the original string, so the replacements made in html below
            // do not disturb the iteration.
            for (Match match = regex.Match(html); match.Success; match = match.NextMatch())
            {
                // Backslashes are doubled before parsing, so a raw path like Main\Header in the
                // comment survives as a JSON string escape; text that isn't a JSON object makes
                // Parse throw.
                JObject regionMarkup = JObject.Parse(match.Groups[1].ToString().Replace("\\", "\\\\"));
                if (page != null && IsRegionMarkupValid(regionMarkup))
                {
                    string path = regionMarkup.GetValue("path").ToString();
                    IList<IRegion> regions = page.Regions;

                    if (regions.Any())
                    {
                        IRegion region = regions.GetRegionByFullyQualifiedName(path);
                        if (region != null && region.RegionSchema != null)
                        {
                            IList<ComponentPresentationConstraint> constraints = region.RegionSchema.RegionDefinition.ComponentPresentationConstraints;
                            string allowedTypesString = GetMarkupForTypeConstraints(constraints);
                            string occurrencesString = GetMarkupForOccurrenceConstraint(constraints);

                            // The title is the last backslash-separated segment: Main\Header gives
                            // title Header, and the path is re-escaped as Main\\Header in the
                            // emitted comment.
                            int indexOfTitlePathDivider = path.LastIndexOf("\\", StringComparison.Ordinal);
                            string title;
                            if (indexOfTitlePathDivider != -1)
                            {
                                title = path.Substring(indexOfTitlePathDivider + 1);
                            }
                            else
                            {
                                title = path;
                            }

                            string markup = "<!-- Start Region: {title: \"" + title + "\", path: \"" + path.Replace("\\", "\\\\") + "\"" + allowedTypesString + occurrencesString + "} -->";
                            // String.Replace swaps every identical copy of the matched comment,
                            // not only this occurrence.
                            html = html.Replace(match.Value, markup);
                        }
                    }
                }
            }
        }

        private static bool IsRegionMarkupValid(JObject regionMarkup)
        {
            // Accepts exactly {path} or {path, title}; any extra or missing key rejects the
            // comment.
            return (regionMarkup.Count == 1 && regionMarkup.Property("path") != null)
                || (regionMarkup.Count == 2 && regionMarkup.Property("path") != null && regionMarkup.Property("title") != null);
        }
        #endregion
    }
}
