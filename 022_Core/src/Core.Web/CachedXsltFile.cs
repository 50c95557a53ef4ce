/*
 * Serves an XSLT stylesheet as one expanded XML document. The file at _path is read node by node
 * and rewritten: xsl:include elements directly under an xsl:stylesheet root are replaced by the
 * included files' content, stylesheet extensions from the editor configuration are spliced in at
 * the top or bottom of the root element, and attribute values and text pass through
 * StringsLocalizationManager.Localize. ReadContents builds and caches the result together with the
 * list of every file read. When file monitoring is enabled, IsContentValid periodically re-checks
 * the configuration time and those files' dates and drops the cache if any is newer. The view and
 * control values choose which extensions apply, and the owning editor is found from which editor's
 * mapped folder contains the path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using System.Xml;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;

namespace Tridion.Web.UI.Core
{
	internal class CachedXsltFile : ICachedResource
    {
        private string _contents;
        private string _path;
        private string _view;
        private string _control;
        private string _editor;
        /// <summary>
        /// Every file read during the last build, in read order, including extension files and
        /// directory contents; the file monitor checks these dates.
        /// </summary>
        private List<string> _files;
        /// <summary>
        /// Newest modification date among the files read, reported by GetLastModifiedTime.
        /// </summary>
        private DateTime _lastModifiedTime = DateTime.MinValue;
        /// <summary>
        /// Time of the last build or monitor check, truncated to seconds; both file dates and the
        /// configuration time are compared against it.
        /// </summary>
        private DateTime _lastCheckTime = DateTime.MinValue;
        /// <summary>
        /// Static, so all XSLT instances share one lock for building and checking.
        /// </summary>
        private static object _inUse = new object();

        internal CachedXsltFile(string path, string view, string control)
        {
            _path = path;
            _view = view;
            _control = control;
        }

        /// <summary>
        /// Produces the path followed by the type name from object.ToString, for example
        /// "C:\x\a.xslt (type: Tridion.Web.UI.Core.CachedXsltFile)".
        /// </summary>
        public override string ToString()
        {
            return string.Format(_path + " (type: {0})", base.ToString());
        }

        /// <summary>
        /// The first configured editor whose mapped folder is a case-insensitive prefix of _path;
        /// the empty string, not null, marks that no editor matched, so the search runs only once
        /// per instance.
        /// </summary>
        private string Editor
        {
            get
            {
                if (_editor == null)
                {
                    XmlNodeList editorNameNodes = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:editors/cfg:editor/@name");
                    foreach (XmlAttribute editorNameNode in editorNameNodes)
                    {
                        string editorName = editorNameNode.Value;
                        string editorUrl = ConfigurationManager.GetEditorUrl(editorName);
                        string editorPath = Utils.MapPath(editorUrl);

                        if (_path.StartsWith(editorPath, System.StringComparison.InvariantCultureIgnoreCase))
                        {
                            _editor = editorName;
                            break;
                        }
                    }
                    if (_editor == null)
                    {
                        _editor = "";
                    }
                }
                return _editor;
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
        /// Validates or rebuilds the contents first, so the returned date reflects the most recent
        /// read; both arguments are ignored.
        /// </summary>
        public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
        {
            if (!IsContentValid)
            {
                ReadContents();
            }
            return _lastModifiedTime;
        }

        public void WriteContents(HttpResponse response)
        {
            WriteContents(response, CachedResourceType.Any);
        }

        public void WriteContents(HttpResponse response, CachedResourceType resourceType)
        {
            WriteContents(response, resourceType, null);
        }

        /// <summary>
        /// Writes the expanded stylesheet, rebuilding it first when it is no longer valid.
        /// </summary>
        public void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
        {
            response.Write(ReadContents());
        }

        public string ContentType
        {
            get { return "application/xml"; }
        }

        /// <summary>
        /// With monitoring off, content that has been built stays valid. With monitoring on, a
        /// check runs at most once per FileMonitorFrequency: with a 5 second frequency and a last
        /// check at 10:00:00, reads before 10:00:05 skip the check.
        /// </summary>
        private bool IsContentValid
        {
            get
            {
                if (_contents == null)
                {
                    return false;
                }
                if (ConfigurationManager.FileMonitorEnabled)
                {
                    DateTime now = DateTime.Now;

                    if ((_lastCheckTime.Add(ConfigurationManager.FileMonitorFrequency) < now))
                    {
                        lock (_inUse)
                        {
                            if (_contents == null)
                            {
                                return false;
                            }

                            // Re-tested inside the lock because another thread may have done the
                            // check while this one waited.
                            if (_lastCheckTime.Add(ConfigurationManager.FileMonitorFrequency) < now)
                            {
                                // Any configuration change after the last check discards the
                                // content, since extensions and the editor mapping come from the
                                // configuration.
                                if (ConfigurationManager.LastModifiedTime > _lastCheckTime)
                                {
                                    _contents = null;
                                    _files = null;
                                }
                                else
                                {
                                    DateTime modifiedTime = DateTime.MinValue;

                                    foreach (string file in _files)
                                    {
                                        // Keeps a running maximum and stops at the first file
                                        // newer than the last check; after such a stop the content
                                        // is dropped, so the partial maximum is replaced on the
                                        // next build.
                                        modifiedTime = new DateTime(Math.Max(modifiedTime.Ticks, Utils.GetFileModificationDate(file, false).Ticks));
                                        if (modifiedTime > _lastCheckTime)
                                        {
                                            _contents = null;
                                            _files = null;
                                            break;
                                        }
                                    }

                                    _lastModifiedTime = modifiedTime;
                                }

                                // The stamp is moved forward only when the content survived the
                                // check; otherwise the caller rebuilds.
                                if (string.IsNullOrEmpty(_contents))
                                {
                                    return false;
                                }

                                _lastCheckTime = Utils.getDateTimeToSeconds(now);
                            }
                        }
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Double-checked under the shared lock, so only one thread rebuilds stale content while
        /// the others wait and then reuse its result.
        /// </summary>
        private string ReadContents()
        {
            if (!IsContentValid)
            {
                lock (_inUse)
                {
                    if (!IsContentValid)
                    {
                        DateTime now = DateTime.Now;
                        List<string> files = new List<string>();//this will accumulate included files (recursively)
                        using (StringWriter sw = new StringWriter())
                        {
                            using (XmlTextWriter xmlTextWriter = new XmlTextWriter(sw))
                            {
                                // The first call receives an empty list, which is how
                                // ReadExpandedXslt recognizes the requested stylesheet as the
                                // context file.
                                ReadExpandedXslt(xmlTextWriter, _path, files);
                                xmlTextWriter.Flush();
                                _contents = sw.ToString();
                            }
                        }

                        // Recomputed from every file read, so an edit to any included or extension
                        // file counts as a change to this stylesheet.
                        _lastModifiedTime = DateTime.MinValue;

                        foreach (string file in files)
                        {
                            DateTime modifiedTime = Utils.GetFileModificationDate(file, false);
                            if (modifiedTime > _lastModifiedTime)
                            {
                                _lastModifiedTime = modifiedTime;
                            }
                        }

                        _files = files;
                        _lastCheckTime = Utils.getDateTimeToSeconds(now);
                    }
                }
            }
            return _contents;
        }

        /// <summary>
        /// includedFiles doubles as the visited set, so a file reached twice, including through
        /// circular includes, is expanded only at its first occurrence. Only the context file, the
        /// first one read, collects extensions, and only the context file keeps its own root
        /// element.
        /// </summary>
        private void ReadExpandedXslt(XmlWriter xWriter, string file, List<string> includedFiles)
    	{
            if (!includedFiles.Contains(file))
            {
                bool isContextFile = includedFiles.Count == 0;
            	includedFiles.Add(file);
            	List<String> topIncludedFiles = new List<string>();
            	List<String> bottomIncludedFiles = new List<string>();
    
    			//In case of resolving context file - look for extensions, otherwise - just read this file
    			if (isContextFile)
    			{
    				// Selects xslstylesheet entries whose view name and control id match exactly
    				// or are given as '' or '*'.
    				XmlNodeList xslStylesheetExtensions = ConfigurationManager.GetEditorExtensionsXmlNodeList(Editor, string.Format("ext:xslstylesheetextensions/edt:view[(@name = '' or @name = '*' or @name = {0})]/edt:control[@id = '' or @id = '*' or @id = {1}]/edt:xslstylesheet", Utils.GetXPathValue(_view), Utils.GetXPathValue(_control)));
    
                    foreach (XmlElement xslStylesheetExtension in xslStylesheetExtensions)
    				{
                        // Climbs eight ancestors from the xslstylesheet element and reads that
                        // element's name attribute, which resolves root-relative extension paths.
                        XmlAttribute editorNameAttribute = (XmlAttribute)xslStylesheetExtension.SelectSingleNode("../../../../../../../../@name", ConfigurationManager.NamespaceManager);
                        string editorName = editorNameAttribute.Value;
                        // stylesheetUrlMatch is a regular expression tested case-insensitively
                        // against the stylesheet path.
                        if (Regex.IsMatch(_path, xslStylesheetExtension.GetAttribute("stylesheetUrlMatch"), RegexOptions.Compiled | RegexOptions.IgnoreCase))
                        {
                            //Found the stylesheet extension that matches the xslt path. Aggregate all extensions in known order
                            XmlNodeList stylesheetExtensions = xslStylesheetExtension.SelectNodes("edt:xslstylesheetextension", ConfigurationManager.NamespaceManager);
                            foreach (XmlElement stylesheetExtension in stylesheetExtensions)
                            {
                                //found the stylesheet extension. Aggregate all extensions in known order
                                string extensionPath = stylesheetExtension.GetAttribute("path");
                                // Paths starting with a slash or backslash are taken as relative
                                // to the editor's URL; every path is then mapped to a physical
                                // file path.
                                if (extensionPath.StartsWith("/") || extensionPath.StartsWith("\\"))
                                {
                                    extensionPath = Utils.CombineUrls(ConfigurationManager.GetEditorUrl(editorName), extensionPath);
                                }

                                extensionPath = Utils.MapPath(extensionPath);
                                // Deduplicated across both lists, so an extension listed twice
                                // stays in whichever position it was first given.
                                if (!topIncludedFiles.Contains(extensionPath) && !bottomIncludedFiles.Contains(extensionPath))
                                {
                                    // Only the exact value "top" puts an extension at the top; any
                                    // other value, or no value, puts it at the bottom.
                                    if (stylesheetExtension.GetAttribute("insertPosition") == "top")
                                    {
                                        topIncludedFiles.Add(extensionPath);
                                    }
                                    else
                                    {
                                        bottomIncludedFiles.Add(extensionPath);
                                    }
                                }
                            }
                        }
                    }
    			}
    			else if (!File.Exists(file))
    			{
    				// A path that is not a file but is a directory expands to every *.xslt file
    				// beneath it, in the order Directory.GetFiles returns them.
    				if (Directory.Exists(file))
    				{
                        // Recursively read all the xslt files in the directory:
                        string[] xsltFiles = Directory.GetFiles(file, "*.xslt", System.IO.SearchOption.AllDirectories);
    					foreach (string xsltFile in xsltFiles)
    					{
    						ReadExpandedXslt(xWriter, xsltFile, includedFiles);
    					}
    					return;
    				}
    
    				// A missing file does not stop the build; it becomes a comment in the output.
    				xWriter.WriteComment("Unable to load local file or folder: " + file);
    				return;
    			}
    
    			const string XSL_NS="http://www.w3.org/1999/XSL/Transform";
    			// Relative xsl:include hrefs are resolved against the folder of the file that
    			// contains them.
    			string baseDir = Path.GetDirectoryName(file);
    			using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read))
    			{
    				using (XmlReader xReader = XmlReader.Create(stream))
    				{
                        // For included files, MoveToContent skips leading nodes such as comments,
                        // processing instructions and the doctype, so only the root element onward
                        // is copied.
                        if (!isContextFile)
                        {
                            xReader.MoveToContent();
                        }
                        // 0 while the current file's root element is xsl:stylesheet, -1 otherwise;
                        // include handling and omission of the root element apply only in the 0
                        // case.
                        int stylesheetLevel = -1;
                        while (!xReader.EOF)
                        {
                            //write and close all opened tags ...
                            switch (xReader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    if (xReader.Depth == 0)
                                    {
                                        if (xReader.LocalName == "stylesheet" && xReader.NamespaceURI == XSL_NS)
                                        {
                                            stylesheetLevel = 0;
                                        }
                                        else
                                        {
                                            stylesheetLevel = -1;
                                        }
                                    }
                                    else if (xReader.Depth == 1 && stylesheetLevel == 0 && xReader.NamespaceURI == XSL_NS && xReader.LocalName == "include")
                                    {
                                        string subFileMask = xReader.GetAttribute("href");
                                        string subFile = Path.Combine(baseDir, subFileMask);
                                        ReadExpandedXslt(xWriter, subFile, includedFiles);
                                        //Skip the to end element tag.
                                        xReader.Skip();
                                        
                                        //continue with next element
                                        continue;
                                    }

                                    
                                    // The xsl:stylesheet root of an included file is not written,
                                    // so its children merge into the enclosing stylesheet; roots
                                    // of other files and of the context file are kept.
                                    if (isContextFile || stylesheetLevel != 0 || xReader.Depth > 0)
                                    {
                                        xWriter.WriteStartElement(xReader.Prefix, xReader.LocalName, xReader.NamespaceURI);
                                        if (xReader.HasAttributes)
                                        {
                                            xReader.MoveToFirstAttribute();
                                            do
                                            {
                                                // Attribute values, namespace declarations included,
                                                // are written through the localization manager.
                                                xWriter.WriteAttributeString(
                                                    xReader.Prefix,
                                                    xReader.LocalName,
                                                    xReader.NamespaceURI,
                                                    StringsLocalizationManager.Localize(xReader.Value));
                                            }
                                            while (xReader.MoveToNextAttribute());
                                            xReader.MoveToElement();
                                        }
                                        // Top extensions go right after the root start tag of the
                                        // context stylesheet, ahead of all of its own children.
                                        if (stylesheetLevel == 0 && xReader.Depth == 0 && topIncludedFiles.Count > 0)
                                        {
                                            foreach (string includeFile in topIncludedFiles)
                                            {
                                                ReadExpandedXslt(xWriter, includeFile, includedFiles);
                                            }
                                        }
                                        // An empty element produces no EndElement node, so it is
                                        // closed here.
                                        if (xReader.IsEmptyElement)
                                        {
                                            xWriter.WriteEndElement();
                                        }
                                    }
                                    break;
                                case XmlNodeType.EndElement:
                                    if (isContextFile || stylesheetLevel != 0 || xReader.Depth > 0)
                                    {
                                        // Bottom extensions go just before the context
                                        // stylesheet's closing root tag, after all of its own
                                        // children.
                                        if (stylesheetLevel == 0 && xReader.Depth == 0 && bottomIncludedFiles.Count > 0)
                                        {
                                            foreach (string includeFile in bottomIncludedFiles)
                                            {
                                                ReadExpandedXslt(xWriter, includeFile, includedFiles);
                                            }
                                        }
                                        xWriter.WriteEndElement();
                                    }
                                    break;
                                case XmlNodeType.CDATA:
                                    xWriter.WriteCData(xReader.Value);
                                    break;
                                case XmlNodeType.Comment:
                                    xWriter.WriteComment(xReader.Value);
                                    break;
                                case XmlNodeType.DocumentType:
                                    // The doctype is written by name only, without public or
                                    // system identifiers.
                                    xWriter.WriteDocType(xReader.Name, null, null, null);
                                    break;
                                case XmlNodeType.EntityReference:
                                    xWriter.WriteEntityRef(xReader.Name);
                                    break;
                                case XmlNodeType.ProcessingInstruction:
                                    xWriter.WriteProcessingInstruction(xReader.Name, xReader.Value);
                                    break;
                                // Only significant whitespace is copied; plain whitespace nodes
                                // are not in this switch and are dropped.
                                case XmlNodeType.SignificantWhitespace:
                                    xWriter.WriteWhitespace(xReader.Value);
                                    break;
                                case XmlNodeType.Text:
                                    // Text content is localized just like attribute values.
                                    xWriter.WriteString(StringsLocalizationManager.Localize(xReader.Value));
                                    break;
                            }

                            //move to next ...
                            xReader.Read();
                        }
                    }
    			}
    		}
    	}
    }
}
