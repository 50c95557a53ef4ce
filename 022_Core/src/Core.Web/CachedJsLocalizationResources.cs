/*
 * Builds a per-language JavaScript file of localized strings. For each configured client resource,
 * it reads the strings of a .NET ResourceManager in English and in the instance's LCID, then adds
 * a map from item type ids to localized type names taken from the model configuration. The script
 * is cached and rebuilt once the configuration's LastModifiedTime reaches the build stamp.
 * GetLastModifiedTime combines that configuration time with the modification times of the
 * assemblies holding the resources, which AssemblyFiles loads and tracks as cached file resources,
 * so a changed resource assembly is reported as a newer time.
 */
using System;
using System.Xml;
using System.Text;
using System.Web;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Globalization;

using Tridion.Web.UI.Core;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;

namespace Tridion.Web.UI.Core
{
    internal class CachedJsLocalizationResources : ICachedResource
    {
        private string _contents;
        private DateTime _lastCheckTime = DateTime.MinValue;
        private int _lcid;
        /// <summary>
        /// Lock for storing built contents; it is per instance, so each language's resource builds
        /// independently.
        /// </summary>
        private object _inUse = new object();
        
        /// <summary>
        /// Keyed by assembly name from the servertype attribute, holding the cached file resource
        /// for that assembly's file; rebuilt when the configuration changes.
        /// </summary>
        private Dictionary<string, ICachedResource> _assemblyFiles;
        private object _asmInUse = new object();
        /// <summary>
        /// Time the assembly map was last built; compared against the configuration time to decide
        /// whether the map must be rebuilt.
        /// </summary>
        private DateTime _assembliesTime = DateTime.MinValue;
        
        /// <summary>
        /// The LCID selects the culture whose strings are emitted; English strings fill in any
        /// gaps.
        /// </summary>
        internal CachedJsLocalizationResources(int LCID)
        {
            _lcid = LCID;

            DateTime now = DateTime.Now;

            _lastCheckTime = Utils.getDateTimeToSeconds(now);
        }

        protected string makeFileComment(string text)
        {
            return string.Format("// {0} \r\n", text);
        }

        public string Contents 
        {
            get
            {
                // The script is built outside the lock and the validity test is repeated inside
                // it, so only one of several concurrent builders stores its result.
                if (!IsContentValid)
                {
                    DateTime now = DateTime.Now;
                    StringBuilder sb = new StringBuilder();

                    sb.AppendLine("Tridion.Type.registerNamespace(\"Tridion\");");
                    sb.AppendLine("Tridion.LocalizedStrings = {};");

                    // Client resource objects are written first, each as a
                    // Tridion.LocalizedStrings["clientname"] entry, before the item type map.
                    BuildCustomResources(sb);

                    sb.AppendLine("Tridion.LocalizedStrings.ItemTypeNames = {");
                    
                    XmlNodeList itemTypes = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:models/cfg:model/edt:Configuration/edt:resources/cfg:groups/cfg:group/cfg:domainmodel/cfg:itemtypes/cfg:itemtype[@id and @name]");
                    
                    // Tracks the first entry so commas go only between entries.
                    bool first = true;
                    foreach (XmlElement itemTypeNode in itemTypes)
                    {
                        if (first)
                        {
                            first = false;
                        }
                        else
                        {
                            sb.AppendLine(",");
                        }

                        // Writes "id":"name", with the name passed through the localization
                        // manager and escaped for a JavaScript string literal.
                        sb.AppendFormat("\"{0}\":\"{1}\"", itemTypeNode.GetAttribute("id"), Utils.GetJavascriptString(StringsLocalizationManager.Localize(itemTypeNode.GetAttribute("name"))));
                    }

                    sb.AppendLine("};");                    

                    lock (_inUse)
                    {
                        if (!IsContentValid)
                        {
                            _contents = sb.ToString();
                            // Content is valid only while this stamp is strictly later than the
                            // configuration's LastModifiedTime.
                            _lastCheckTime = Utils.getDateTimeToSeconds(now);
                        }
                    }
                }

                // The debug header is added on every read rather than stored in _contents.
                return (ConfigurationManager.ClientDebug ? makeFileComment("GENERATED STRING RESOURCES") : "") + _contents;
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
        /// Returns the newest of the configuration time and the times of all tracked assembly
        /// files; for example, configuration at 10:00 and one assembly at 10:05 gives 10:05. Both
        /// arguments are forwarded, but resourceType itself is not used.
        /// </summary>
        public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
        {
            DateTime result = ConfigurationManager.LastModifiedTime;

            if (AssemblyFiles.Count > 0)
            {
                // A fresh list is created here so nested resources can still share one visited
                // list among themselves.
                if (checkedResources == null)
                {
                    checkedResources = new List<ICachedResource>();
                }

                foreach (ICachedResource cachedResource in AssemblyFiles.Values)
                {
                    // Skips resources already visited in this walk, so a resource reached twice is
                    // queried only once and mutual references between resources do not recurse
                    // without end.
                    if (!checkedResources.Contains(cachedResource))
                    {
                        checkedResources.Add(cachedResource);

                        DateTime assemblyModifiedTime = cachedResource.GetLastModifiedTime(checkedResources);
                        if (assemblyModifiedTime > result)
                        {
                            result = assemblyModifiedTime;
                        }
                    }
                }
            }

            return result;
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

        private bool IsContentValid
        {	
            get
            {
                return (_contents != null && (_lastCheckTime > ConfigurationManager.LastModifiedTime));
            }
        }

        /// <summary>
        /// Writes one object per distinct server resource class, with keys taken from the English
        /// (LCID 1033) resource set and values from the instance's culture where present.
        /// </summary>
        private void BuildCustomResources(StringBuilder sb)
        {
            CultureInfo enCulture = new CultureInfo(1033);
            CultureInfo osCulture = new CultureInfo(_lcid);

            List<String> addedResources = new List<string>();
            XmlNodeList resources = ConfigurationManager.GetXmlNodeList("/cfg:Configuration//*[self::cfg:localization or self::edt:localization]/cfg:clientresource");
            foreach (XmlElement resource in resources)
            {
                string serverType = resource.GetAttribute("servertype");
                // servertype holds "class, assembly"; for example "My.Strings, MyAsm" gives class
                // My.Strings and assembly MyAsm.
                string[] serverTypeParts = serverType.Split(',');
                string serverTypeClass = serverTypeParts[0].Trim();
                // Deduplicates by class name, so a class referenced from several localization
                // sections is emitted once, under the clientname of its first occurrence.
                if (!addedResources.Contains(serverTypeClass))
                {
                    addedResources.Add(serverTypeClass);

                    string serverTypeAssembly = serverTypeParts[1].Trim();
                    ResourceManager rm = StringsLocalizationManager.GetResourceManager(serverTypeClass, serverTypeAssembly);
                    if (rm != null)
                    {
                        ResourceSet engRes = null;
                        ResourceSet osRes = null;
                        try
                        {
                            // Both calls ask the ResourceManager to load the set if needed and to
                            // fall back to parent cultures.
                            engRes = rm.GetResourceSet(enCulture, true, true);
                            osRes = rm.GetResourceSet(osCulture, true, true);
                        }
                        catch (Exception ee)
                        {
                            // In case there is no resource with specified culture, the exception is thrown
                            string except = ee.ToString().Replace("/*", "*comment*").Replace("*/", "*endcomment*");
                            // The exception text is placed inside a JavaScript block comment; the
                            // replacements above rename any comment markers inside it so the text
                            // cannot end the comment early.
                            sb.Append(string.Format("/* unable to load culture specific resources, reverting back to OS default language\r\n{0}\r\n*/", except));
                        }
                        finally
                        {
                            // Whichever set loaded stands in for the missing one; when both are
                            // null, nothing is written for this resource.
                            if (osRes == null)
                            {
                                osRes = engRes;
                            }
                            if (engRes == null)
                            {
                                engRes = osRes;
                            }
                        }
                        if (engRes != null)
                        {
                            BuildLocalizedStringsFromResourceSet(sb, resource.GetAttribute("clientname"), engRes, osRes);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// resourceKeys decides which entries appear; each value comes from resourceContent,
        /// falling back to the key set's own value when it is missing or empty; for example, a key
        /// absent from the culture set gets its English text.
        /// </summary>
        private void BuildLocalizedStringsFromResourceSet(StringBuilder sb, string resourceName, ResourceSet resourceKeys, ResourceSet resourceContent)
        {
            sb.AppendFormat("Tridion.LocalizedStrings[\"{0}\"] =\n{{\n", resourceName);
            bool first = true;
            foreach (System.Collections.DictionaryEntry entry in resourceKeys)
            {
                if (first)
                {
                    first = false;
                }
                else
                {
                    sb.AppendLine(",");
                }
                string content = resourceContent.GetString(entry.Key as string);
                if (content == null || content.Length == 0)
                {
                    content = resourceKeys.GetString(entry.Key as string);
                }
                // Both the key and the value are written as quoted strings, but only the value is
                // escaped.
                sb.AppendFormat("\t\"{0}\":\t\"{1}\"", entry.Key, Utils.GetJavascriptString(content));
            }
            // AppendLine after "\n" leaves a blank line after each resource object.
            sb.AppendLine("};\n"); 
        }


        /// <summary>
        /// Rebuilt under a double-checked lock whenever it is missing or older than the
        /// configuration; callers outside the lock keep using the previous map until the new one is
        /// assigned.
        /// </summary>
        private Dictionary<String, ICachedResource> AssemblyFiles
        {
            get
            {
                if (_assemblyFiles == null || _assembliesTime < ConfigurationManager.LastModifiedTime)
                {
                    lock(_asmInUse)
                    {
                        if (_assemblyFiles == null || _assembliesTime < ConfigurationManager.LastModifiedTime)
                        {
                            DateTime now = DateTime.Now;
                            Dictionary<String, ICachedResource> result = new Dictionary<string, ICachedResource>();

                            XmlNodeList resources = ConfigurationManager.GetXmlNodeList("/cfg:Configuration//*[self::cfg:localization or self::edt:localization]/cfg:clientresource/@servertype");
                            foreach (XmlAttribute resource in resources)
                            {
                                string serverType = resource.Value;
                                string[] serverTypeParts = serverType.Split(',');
                                // Only the assembly part of servertype matters here, so several
                                // classes in one assembly map to a single entry.
                                string serverTypeAssembly = serverTypeParts[1].Trim();

                                if (!result.ContainsKey(serverTypeAssembly))
                                {
                                    // The assembly is loaded only to learn its file location;
                                    // assemblies with an empty Location are not tracked.
                                    Assembly asm = Assembly.Load(serverTypeAssembly);

                                    string fileName = asm.Location;

                                    if (!String.IsNullOrEmpty(fileName))
                                    {
                                        // The "file::" key plus the full path identifies the file
                                        // resource, and the delegate builds a CachedFile for that
                                        // path.
                                        result.Add(serverTypeAssembly,
                                            CachedResourcesManager.GetResource("file::" + fileName,
                                                delegate()
                                                {
                                                    CachedFile fileResource = new CachedFile(fileName);
                                                    return fileResource;
                                                }));
                                    }
                                }
                            }

                            // Assigned only after the whole map is built, so readers see either
                            // the old map or the complete new one.
                            _assemblyFiles = result;
                            _assembliesTime = now;
                        }
                    }
                }

                return _assemblyFiles;
            }
        }
    }
}
