/*
 * Builds a JavaScript snippet that publishes configuration values to the client: version,
 * modification, debug flag, core path and a map from each configured editor name to its theme URL
 * and virtual directory. The script is generated lazily in Contents, passed through every script
 * text filter whose Enabled is Always, and cached until the configuration's LastModifiedTime is no
 * longer earlier than the build stamp. GetLastModifiedTime reports that configuration time, and
 * every WriteContents overload writes Contents to the response.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;
using System.Xml;

namespace Tridion.Web.UI.Core
{
	internal class CachedJsBasicConfiguration : ICachedResource
	{
        private string _contents;
        private DateTime _lastCheckTime = DateTime.MinValue;
        /// <summary>
        /// Static, so builds in separate instances of this class wait on the same lock.
        /// </summary>
        private static object _inUse = new object();

        /// <summary>
        /// The stamp is set here, but _contents is still null, so the first read of Contents builds
        /// the script anyway.
        /// </summary>
        internal CachedJsBasicConfiguration()
        {
            DateTime now = DateTime.Now;

            _lastCheckTime = Utils.getDateTimeToSeconds(now);
        }

        protected string makeFileComment(string text)
        {
            return string.Format("// FILE : {0}\r\n", text);
        }

        public string Contents
        {
            get
            {
                // The script is built outside the lock, so concurrent callers may each build a
                // copy; the re-check inside the lock lets only the first one to find stale content
                // store its result.
                if (!IsContentValid)
                {
                    DateTime now = DateTime.Now;
                    StringBuilder sb = new StringBuilder();

                    sb.AppendFormat("Tridion.Type.registerNamespace(\"Tridion.Core.Configuration\");\n");
                    sb.AppendFormat("Tridion.Core.Configuration.Version = \"{0}\";\n", ConfigurationManager.Version); 
                    sb.AppendFormat("Tridion.Core.Configuration.Modification = \"{0}\";\n", ConfigurationManager.Modification); 
                    sb.AppendFormat("Tridion.Core.Configuration.DebugMode = {0};\n", ConfigurationManager.ClientDebug ? "true" : "false");
                    sb.AppendFormat("Tridion.Core.Configuration.CorePath = \"{0}\";\n", ConfigurationManager.CorePath);
                    // Editors

                    sb.AppendLine("Tridion.Core.Configuration.Editors = {");
                    // Counts editors so that a comma and newline are written before every entry
                    // except the first, giving for example "a": {...},\n"b": {...}.
                    int i = 0;

                    XmlNodeList editorNameNodes = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:editors/cfg:editor/@name");
                    foreach (XmlAttribute editorNameNode in editorNameNodes)
                    {
                        string editorName = editorNameNode.Value;
    					
                        if (i++ > 0)
                        {
                            sb.AppendLine(",");
                        }
    					
                        // Doubled braces are escaped format braces, so this writes "name": {
                        // followed by the theme and vdir properties.
                        sb.AppendFormat("\"{0}\": {{", editorName);

                        sb.AppendFormat("theme: \"{0}\",", ConfigurationManager.GetEditorThemeUrl(editorName));
                        sb.AppendFormat("vdir: \"{0}\"", ConfigurationManager.GetEditorUrl(editorName));

                        sb.Append("}");
                    }

                    sb.AppendLine("};");

                    lock(_inUse)
                    {
                        if (!IsContentValid)
                        {
                            _contents = PreprocessContents(sb.ToString());
                            // Content stays valid only while this stamp is strictly later than
                            // ConfigurationManager.LastModifiedTime, so a configuration change
                            // stamped at or after it causes a rebuild on the next read.
                            _lastCheckTime = Utils.getDateTimeToSeconds(now);
                        }
                    }
                }

                // The debug header is added on every read rather than stored in _contents.
                return (ConfigurationManager.ClientDebug ? makeFileComment("GENERATED SYSTEM BASIC CONFIGURATION") : "") + _contents;
            }
        }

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
        /// <summary>
        /// Every other overload ends here; both arguments are ignored and the configuration's
        /// modification time is returned.
        /// </summary>
        public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
        {
            return ConfigurationManager.LastModifiedTime;
        }

        public string ContentType 
        { 
            get { return "text/javascript"; } 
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

        /// <summary>
        /// Applies, in list order, each script filter whose Enabled is Always, with each filter
        /// receiving the previous filter's output; a null or empty filter list returns the text
        /// unchanged.
        /// </summary>
        protected virtual string PreprocessContents(string contents)
        {
            // Perform a text filter "always" operations on the contents...

            List<TextFilter> filters = FilterManager.GetFilters(ResourceType.Script);
            if (filters != null && filters.Count > 0)
            {
                foreach (TextFilter filter in filters)
                {
                    if (filter.Enabled == TextFilterEnabled.Always)
                    {
                        contents = filter.Process(contents, null);
                    }
                }
            }

            return contents;
        }

        /// <summary>
        /// False before the first build and whenever the configuration has been modified at or
        /// after the last build stamp.
        /// </summary>
        private bool IsContentValid
        {	
            get
            {
                return (_contents != null && (_lastCheckTime > ConfigurationManager.LastModifiedTime));
            }
        }
    }
}
