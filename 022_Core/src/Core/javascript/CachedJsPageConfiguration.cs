/*
 * Builds a small JavaScript block that sets the current editor, its URL and theme URL, the page's
 * view name and the editor's command extension registrations, runs it through the script filters,
 * and caches the result per page object. The cached script counts as valid only while it is
 * non-null and its build time is later than ConfigurationManager.LastModifiedTime, so a
 * configuration change forces a rebuild on the next read of Contents. The ICachedResource members
 * report the configuration's modification time and write Contents to the response, whatever
 * resource type or written list they are given.
 */
using System;
using System.Text;
using System.Collections.Generic;

using Tridion.Configuration;
using System.Xml;
using Tridion.Web.UI.Controls;
using System.Web;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;

namespace Tridion.Web.UI.Core
{
    /// <summary>
    /// Cached resource which generates the configuration script of a page and applies
    /// the script filters to it prior to sending it back to the client browser
    /// </summary>
    internal class CachedJsPageConfiguration : ICachedResource
    {
        #region Static fields
        /// <summary>
        /// Static, so this one lock is shared by every page configuration instance; it guards only
        /// the store of a freshly built script, not the building itself.
        /// </summary>
        private static Object _inUse = new Object();
        #endregion

        #region Fields
        private DateTime _lastCheckTime = DateTime.MinValue;
        private String _contents;
        private TridionPage _page;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor, which accepts the page to generate the configuration for
        /// </summary>
        /// <param name="page">The page</param>
        internal CachedJsPageConfiguration(TridionPage page)
        {
            _page = page;
            // Setting this time alone does not make the cache valid, because IsContentValid also
            // needs _contents, which stays null until the first read of Contents.
            _lastCheckTime = Utils.getDateTimeToSeconds(DateTime.Now);
        }
        #endregion

        public override string ToString()
        {
            return string.Format(_page + " (type: {0})", base.ToString());
        }

        #region Properties
        public String Contents
        {
            get
            {
                if (!IsContentValid)
                {
                    // Captured before building, so a configuration change stamped after this
                    // moment leaves the stored time not later than LastModifiedTime and the next
                    // read rebuilds.
                    DateTime now = DateTime.Now;
                    string editorName = _page.Editor;
                    StringBuilder sb = new StringBuilder();
                    sb.AppendFormat("$config.CurrentEditor = \"{0}\";\n", editorName);
                    sb.AppendFormat("$config.EditorPath = \"{0}\";\n", ConfigurationManager.GetEditorUrl(editorName));
                    sb.AppendFormat("$config.ThemePath = \"{0}\";\n", ConfigurationManager.GetEditorThemeUrl(editorName));
                    sb.AppendFormat("$config.CurrentView = \"{0}\";\n", _page.Name);

                    //Command extensions  
                    XmlNodeList commandNodes = ConfigurationManager.GetEditorExtensionsXmlNodeList(editorName, "ext:commandextensions/ext:commands/ext:command[@name and @extendingcommand]");
                    // Only commands carrying both a name and an extendingcommand attribute match
                    // the XPath, so each pass emits one complete registration call.
                    foreach (XmlElement commandNode in commandNodes)
                    {
                        sb.AppendFormat("$commands.registerCommandExtension(\"{0}\", \"{1}\");\n", commandNode.GetAttribute("name"), commandNode.GetAttribute("extendingcommand"));
                    }

                    // Building and filtering run outside the lock, so concurrent first reads may
                    // each produce a script; only one of them is kept.
                    string contents = PreprocessContents(sb.ToString());

                    lock (_inUse)
                    {
                        // Checked again under the lock: a thread that lost the race finds a valid
                        // script already stored and discards its own copy.
                        if (!IsContentValid)
                        {
                            _contents = contents;
                            _lastCheckTime = Utils.getDateTimeToSeconds(now);
                        }
                    }
                }
                // The debug header is added on every read instead of being cached, so a change of
                // ClientDebug takes effect without a rebuild.
                return (ConfigurationManager.ClientDebug ? makeFileComment("GENERATED PAGE CONFIGURATION") : "") + _contents;
            }
        }
        #endregion

        #region PRIVATE and PROTECTED methods
        protected String makeFileComment(String text)
        {
            return string.Format("// {0} \r\n", text);
        }

        #endregion

        #region ICachedResource

        public virtual DateTime GetLastModifiedTime()
        {
            return GetLastModifiedTime(CachedResourceType.Any);
        }

        public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType)
        {
            return GetLastModifiedTime(resourceType, null);
        }

        public virtual DateTime GetLastModifiedTime(List<ICachedResource> checkedResources)
        {
            return GetLastModifiedTime(CachedResourceType.Any, checkedResources);
        }

        public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
        {
            // Every overload ends here and returns the configuration time whatever resource type
            // or checked list is passed.
            return ConfigurationManager.LastModifiedTime;
        }

        public String ContentType
        {
            get
            {
                return "text/javascript";
            }
        }

        public void WriteContents(HttpResponse response)
        {
            WriteContents(response, CachedResourceType.Any);
        }

        public void WriteContents(HttpResponse response, CachedResourceType resourceType)
        {
            WriteContents(response, resourceType, null);
        }

        public void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
        {
            response.Write(Contents);
        }

        protected virtual string PreprocessContents(string contents)
        {
            // Filters run in list order, each taking the previous filter's output; only those
            // marked TextFilterEnabled.Always are applied, and a null or empty list returns the
            // input unchanged.
            List<TextFilter> editorResourceFilters = FilterManager.GetFilters(ResourceType.Script);
            if (editorResourceFilters != null && editorResourceFilters.Count > 0)
            {
                foreach (TextFilter filter in editorResourceFilters)
                {
                    if (filter.Enabled == TextFilterEnabled.Always)
                    {
                        contents = filter.Process(contents, null);
                    }
                }
            }
            return contents;
        }

        #endregion

        #region Private members

        private Boolean IsContentValid
        {
            get
            {
                // The comparison is strict, so a build time equal to the configuration time counts
                // as stale and causes a rebuild.
                return (_contents != null && _lastCheckTime > ConfigurationManager.LastModifiedTime);
            }
        }

        #endregion
    }
}
