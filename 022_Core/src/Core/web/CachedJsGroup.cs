/*
 * Resolves a named script group from the configuration into a keyed set of child resources
 * (dependent groups, services, script files and command groups) and writes them out as one
 * JavaScript stream. Resolution is cached in Resources and redone whenever
 * ConfigurationManager.LastModifiedTime passes the time of the last resolution; subclasses change
 * what gets resolved by overriding ResolveResources. Writing and modification-time checks walk the
 * child tree recursively, passing one shared list through the calls so each resource is handled at
 * most once per top-level call, which also stops cycles between groups. Extension groups in the
 * configuration can remove this group, replace it with another, or insert groups after it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using Tridion.Configuration;
using Tridion.Web.UI.Controls;
using Tridion.Web.UI.Core.Configuration.Resources.Filtering;

namespace Tridion.Web.UI.Core
{
    internal class CachedJsGroup: ICachedResource
    {
        #region Fields
        /// <summary>
        /// Group name used both to find the configuration node and in debug comments; protected so
        /// subclasses can build their own lookups from it.
        /// </summary>
        protected string _name;
        private DateTime _lastCheckTime = DateTime.MinValue;
        /// <summary>
        /// Child resources keyed by kind-prefixed names such as group-js::, service:: and file::;
        /// null until the first read of Resources.
        /// </summary>
        private Dictionary<string, ICachedResource> _resources;
        /// <summary>
        /// Per-instance lock, unlike the page configuration's static one, so different groups can
        /// resolve at the same time.
        /// </summary>
        private readonly object _inUse = new object();
        #endregion

        #region Constructors
        internal CachedJsGroup(string name)
        {
            _name = name;
        }
        #endregion

        public override string ToString()
        {
            return string.Format(_name + " (type: {0})", base.ToString());
        }

        #region PRIVATE and PROTECTED methods
        
        protected string makeFileComment(string text)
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
            // Starts from the configuration time, so a group with no children still reports a
            // change when the configuration changes.
            DateTime max = ConfigurationManager.LastModifiedTime;
            Dictionary<string, ICachedResource> resources = Resources;
            if (resources.Count > 0)
            {
                // Created once at the top-level call and passed down, so the whole tree shares a
                // single visited list.
                if(checkedResources == null) {
                    checkedResources = new List<ICachedResource>();
                }
                foreach (ICachedResource resource in resources.Values)
                {
                    // A resource is marked before recursing into it, so a cycle leading back to it
                    // is cut off. Example: configuration at 10:00, a file at 10:05 and a nested
                    // group whose file is at 10:07 give 10:07.
                    if(!checkedResources.Contains(resource)) {
                        checkedResources.Add(resource);
                        DateTime lastModified = resource.GetLastModifiedTime(checkedResources);
                        if (max < lastModified)
                            max = lastModified;
                    }
                }
            }
            return max;
        }

        public void WriteContents(HttpResponse response)
        {
            WriteContents(response, CachedResourceType.Any);
        }

        public void WriteContents(HttpResponse response, CachedResourceType resourceType)
        {
            WriteContents(response, resourceType, null);
        }

        public virtual void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
        {
            Dictionary<string, ICachedResource> resources = Resources;
            // In debug mode each group's output is labelled, so the joined script shows where each
            // group starts.
            if(ConfigurationManager.ClientDebug) {
                response.Write(makeFileComment(string.Format("GROUP : {0}", _name)));
            }
            if (resources.Count > 0)
            {
                if(writtenResources == null) {
                    writtenResources = new List<ICachedResource>();
                }
                // Separators go only between resources this group actually writes, so skipped
                // duplicates add no blank lines.
                bool first = true;
                foreach (ICachedResource resource in resources.Values)
                {
                    // The list is shared across the whole write, so a file reached through two
                    // groups is emitted once, at its first position.
                    if(!writtenResources.Contains(resource)) {
                        writtenResources.Add(resource);
                        if(first)
                            first = false;
                        else
                            response.Write("\n");
                        // The child gets the same list, so its own children are checked against
                        // everything already written.
                        resource.WriteContents(response, resourceType, writtenResources);
                    } else if (ConfigurationManager.ClientDebug) {
                        string comment = makeFileComment(string.Format("{0}: Resource \"{1}\" was already written!", this.ToString(), resource.ToString()));
                        response.Write(comment);
                    }
                }
            }
        }

        public string ContentType { get { return "text/javascript"; } }

        #endregion

        #region Protected members

        /// <summary>
        /// The collection of resources
        /// </summary>
        protected virtual Dictionary<string, ICachedResource> Resources
        {
            get
            {
                // The unlocked first check keeps the common path free of locking; the second check
                // inside the lock stops a waiting thread from resolving again after another thread
                // has just done so.
                if(_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
                {
                    lock(_inUse)
                    {
                        if(_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
                        {
                            // Captured before resolving, so a configuration change made during
                            // resolution triggers another resolution on the next read.
                            DateTime now = DateTime.Now;
                            // Each resolution starts from an empty dictionary, so entries removed
                            // from the configuration drop out, and the filled dictionary replaces
                            // the old one in a single assignment.
                            _resources = ResolveResources(new Dictionary<string, ICachedResource>());
                            _lastCheckTime = Utils.getDateTimeToSeconds(now);
                        }
                    }
                }
                return _resources;
            }
        }

        private static void AddResource(IDictionary<string, ICachedResource> resources, string resourceName,
            CachedResourcesManager.ResourceConstructor constructor)
        {
            // The resource is obtained from CachedResourcesManager by key together with the
            // constructor; Dictionary.Add throws on a duplicate key, so every caller checks
            // ContainsKey first.
            ICachedResource resource = CachedResourcesManager.GetResource(resourceName, constructor);
            resources.Add(resourceName, resource);
        }

        private static XmlNode GetConfigurationRootNode()
        {
            return ConfigurationManager.GetXmlNode("/cfg:Configuration");
        }

        private static XmlNode GetResourceGroupNodeFromConfigurationNode(XmlNode configurationNode, string groupName)
        {
            // Matches a group under either cfg:resources or edt:resources of the given node, so
            // one query serves both the root and editor or model configurations; SelectSingleNode
            // returns the first match in document order.
            string xpath =
                //CS and editors configuration
                string.Format(
                    "cfg:resources/cfg:groups/cfg:group[@name = \"{0}\"] | edt:resources/cfg:groups/cfg:group[@name = \"{0}\"]",
                    groupName);
            return configurationNode.SelectSingleNode(xpath, ConfigurationManager.NamespaceManager);
        }

        private static XmlNode GetResourceGroupNode(string groupName)
        {
            // From the root only core groups match, since editor and model groups sit deeper under
            // their own edt:Configuration nodes.
            XmlNode configurationNode = GetConfigurationRootNode();
            return GetResourceGroupNodeFromConfigurationNode(configurationNode, groupName);
        }

        private static XmlNode GetEditorResourceGroupNode(String groupName)
        {
            XmlNode configurationNode = GetConfigurationRootNode();
            XmlNodeList editorConfigurations = configurationNode.SelectNodes("cfg:editors/cfg:editor[@name]/edt:Configuration", ConfigurationManager.NamespaceManager);

            if (editorConfigurations == null)
                return null;

            XmlNode result = null;
            // Stops at the first editor, in document order, that defines the group, so a name
            // shared by two editors resolves to the earlier one.
            for (int i = 0, n = editorConfigurations.Count; i < n && result == null; i++)
                result = GetResourceGroupNodeFromConfigurationNode(editorConfigurations[i], groupName);

            return result;
        }

        private static XmlNode GetModelResourceGroupNode(String groupName)
        {
            XmlNode configurationNode = GetConfigurationRootNode();
            XmlNodeList modelConfigurations = configurationNode.SelectNodes("cfg:models/cfg:model[@name]/edt:Configuration", ConfigurationManager.NamespaceManager);

            if (modelConfigurations == null)
                return null;

            XmlNode result = null;
            // Same first-match search as for editors, this time over the model configurations.
            for (int i = 0, n = modelConfigurations.Count; i < n && result == null; i++)
                result = GetResourceGroupNodeFromConfigurationNode(modelConfigurations[i], groupName);

            return result;
        }

        protected virtual Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
        {
            string configurationUrl = "";
            string themePath = string.Empty;

            // Lookup order is core, then editors, then models; the first hit decides the resource
            // type and the base URL that relative paths below are combined with.
            XmlNode groupNode = GetResourceGroupNode(_name);

            CachedResourceType resourceType = CachedResourceType.Any;
            if (null != groupNode)
            {
                resourceType = CachedResourceType.Core;
                configurationUrl = ConfigurationManager.CorePath;
            }
            else
            {
                groupNode = GetEditorResourceGroupNode(_name);
                if (null != groupNode)
                {
                    resourceType = CachedResourceType.Editor;
                    // Going four levels up from the group node, through groups, resources and
                    // edt:Configuration, reaches the editor element, whose name selects the editor
                    // URL and theme path.
                    XmlAttribute editorName = (XmlAttribute)groupNode.SelectSingleNode("../../../../@name", ConfigurationManager.NamespaceManager);
                    string name = editorName.Value;
                    configurationUrl = ConfigurationManager.GetEditorUrl(name);
                    themePath = ConfigurationManager.GetEditorTextValue(name, "edt:Configuration/edt:settings/edt:theme/edt:path");
                }
                else
                {
                    groupNode = GetModelResourceGroupNode(_name);
                    if (null != groupNode)
                    {
                        resourceType = CachedResourceType.Model;
                        XmlAttribute modelName = (XmlAttribute)groupNode.SelectSingleNode("../../../../@name", ConfigurationManager.NamespaceManager);
                        string name = modelName.Value;
                        configurationUrl = ConfigurationManager.GetModelUrl(name);
                    }
                }
            }
            // A group name found in none of the three places is an error and raises the localized
            // message.
            if(groupNode == null) {
                string error = String.Format(Core.Resources.Tridion_Web_Core_Strings.ConfigurationGroupNotFoundError, _name);
                throw new Exception(error);
            }
            
            // <cfg:remove>
            string replaceXPath =
                string.Format(
                    "/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:resources/cfg:extensiongroups/cfg:extensiongroup[(@name=/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:resourceextensions/ext:resourceextension) or (@name=/cfg:Configuration/cfg:*/cfg:editor/edt:Configuration/edt:settings/edt:resourceextensions/edt:resourceextension)]/cfg:extension[@target = \"{0}\"]/cfg:remove",
                    _name);
            // A cfg:remove extension targeting this group, inside an extension group that some
            // configuration enables, skips everything below, so the returned dictionary then holds
            // only what the caller passed in.
            XmlNode removalNode = ConfigurationManager.GetXmlNode(replaceXPath);

            // <cfg:replace>
            if(removalNode == null) {
                replaceXPath = string.Format(
                                "/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:resources/cfg:extensiongroups/cfg:extensiongroup[(@name=/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:resourceextensions/ext:resourceextension) or (@name=/cfg:Configuration/cfg:*/cfg:editor/edt:Configuration/edt:settings/edt:resourceextensions/edt:resourceextension)]/cfg:extension[@target = \"{0}\"]/cfg:replace",
                                _name);
                // Looked up only when there is no removal; a cfg:replace swaps the group's own
                // content for the group it names.
                XmlElement overwritingNode = ConfigurationManager.GetXmlNode(replaceXPath) as XmlElement;

                bool preserveExtensions;
                if (overwritingNode == null)
                {
                    // Without a replacement the group's own content is used and insertafter
                    // extensions always apply.
                    preserveExtensions = true;
                    //////////////////////////////////////////WORKS ONLY with js groups INSIDE CS|editor|control DEFINITION
                    //Dependencies
                    XmlNodeList dependentNodes = groupNode.SelectNodes(".//cfg:dependencies/cfg:dependency", ConfigurationManager.NamespaceManager);
                    if (null != dependentNodes)
                    {
                        foreach (XmlElement node in dependentNodes)
                        {
                            string dependencyName = node.InnerText.Trim();
                            // Only a direct self-dependency is caught here; longer cycles are cut
                            // by the visited lists used when writing and checking times.
                            if (dependencyName == _name)
                            {
                                string error = String.Format(Core.Resources.Tridion_Web_Core_Strings.ConfigurationGroupHasDependencyOnSelf, _name);
                                throw new Exception(error);
                            }
                            string key = "group-js::" + dependencyName;
                            if (!resources.ContainsKey(key))
                                AddResource(resources, key, () => new CachedJsGroup(dependencyName));
                        }
                    }
                    //Services
                    XmlNodeList serviceNodes = groupNode.SelectNodes(".//cfg:services/cfg:service", ConfigurationManager.NamespaceManager);
                    foreach (XmlElement node in serviceNodes)
                    {
                        // Service paths are combined with the base URL found earlier, and that
                        // combined path is the key, so a service listed twice is added once.
                        string path = Utils.CombineUrls(configurationUrl, node.InnerText.Trim());
                        string key = "service::" + path;
                        if (!resources.ContainsKey(key))
                            AddResource(resources, key, () => new CachedJsService(path, resourceType));
                    }
                    //Files
                    XmlNodeList elements = groupNode.SelectNodes(".//cfg:fileset/cfg:file[@type='script' or @type='reference']", ConfigurationManager.NamespaceManager);
                    foreach (XmlElement fileNode in elements)
                    {
                        string type = fileNode.GetAttribute("type");
                        switch (type)
                        {
                            case "script":
                                string path = fileNode.InnerText.Trim();
                                // Example: with the text {ThemePath}/x.js the prefix is cut off,
                                // leaving /x.js, which is combined with the editor's theme path;
                                // themePath stays empty for core and model groups.
                                if (path.StartsWith("{ThemePath}"))
                                {
                                    path = Utils.CombineUrls(themePath, path.Substring("{ThemePath}".Length));
                                }
                                // The key uses the mapped path, so two spellings that map to the
                                // same file share one entry.
                                path = Utils.MapPath(Utils.CombineUrls(configurationUrl, path));
                                string key = "file::" + path;
                                if (!resources.ContainsKey(key))
                                {
                                    AddResource(resources, key, () => new CachedJsFile(path, resourceType));
                                }
                                break;

                            case "reference":
                                string referencedCommandGroupName = fileNode.InnerText.Trim();
                                // References are keyed by the bare group name with no prefix and
                                // are resolved as command groups.
                                if (!resources.ContainsKey(referencedCommandGroupName))
                                    AddResource(resources, referencedCommandGroupName, () => new CachedJsCommandsGroup(referencedCommandGroupName));
                                break;
                        }
                    }
                    //////////////////////////////////////////WORKS ONLY with js groups INSIDE CS|editor|control DEFINITION END
                }
                else
                {
                    //Replace
                    //////////////////////////
                    string replaceGroupName = overwritingNode.InnerText.Trim();
                    string key = "group-js::" + replaceGroupName;
                    if (!resources.ContainsKey(key))
                        AddResource(resources, key, () => new CachedJsGroup(replaceGroupName));
                    string preserveExtensionsAttribute = overwritingNode.GetAttribute("preserveExtensions");
                    // Only "1" or "true" keep the insertafter extensions; a missing or any other
                    // value drops them.
                    preserveExtensions = (preserveExtensionsAttribute == "1" || preserveExtensionsAttribute == "true");
                }

                {
                    //Extensions registration
                    if (preserveExtensions)
                    {
                        string xpath =
                            string.Format("/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:resources/cfg:extensiongroups/cfg:extensiongroup[(@name=/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:resourceextensions/ext:resourceextension) or (@name=/cfg:Configuration/cfg:*/cfg:editor/edt:Configuration/edt:settings/edt:resourceextensions/edt:resourceextension)]/cfg:extension[@target = \"{0}\"]/cfg:insertafter",
                                          _name);
                        // Each matching insertafter extension adds its group after the group's own
                        // resources in the dictionary; a group that is already present is not
                        // added again.
                        XmlNodeList extensionNodeList = ConfigurationManager.GetXmlNodeList(xpath);
                        foreach (XmlElement node in extensionNodeList)
                        {
                            string groupExtensionName = node.InnerText.Trim();
                            string key = "group-js::" + groupExtensionName;
                            if (!resources.ContainsKey(key))
                                AddResource(resources, key, () => new CachedJsGroup(groupExtensionName));
                        }
                    }
                }
            }
            // Returns the same dictionary it was given, now filled, so subclass overrides can add
            // entries before or after calling this.
            return resources;
        }
        #endregion
    }
}
