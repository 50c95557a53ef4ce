/*
 * Builds one CSS group from the configuration entry with the same name, as an ordered set of
 * nested groups and CSS files, each fetched through CachedResourcesManager under a "group-css::"
 * or "file::" key. The member set is resolved lazily and rebuilt whenever the configuration's
 * modification time passes the last resolve time. Last-modified queries and writes recurse into
 * members, and a single list is passed down the whole tree, so each resource is visited at most
 * once per call, even across shared or circular dependencies. The result is either the newest
 * modification time found or the members' contents joined by newlines.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Xml;
using Tridion.Web.UI.Core.Analytics;

namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// CachedCssGroup gathers all CSS resources used in a group in the manager configuration and caches them if needed
	/// </summary>
	class CachedCssGroup : ICachedResource
	{
		protected string _name;
		/// <summary>
		/// Maps each resource key to its shared cached resource. It stays null until the first
		/// Resources access and is replaced as a whole on each rebuild.
		/// </summary>
		private Dictionary<string, ICachedResource> _resources = null;
		/// <summary>
		/// The time of the last resolve, rounded down to whole seconds, compared against the
		/// configuration's modification time to decide whether to rebuild.
		/// </summary>
		private DateTime _lastCheckTime = DateTime.MinValue;
		/// <summary>
		/// A lock object that keeps two threads from rebuilding the member set at once.
		/// </summary>
		private object _inUse = new object();

		internal CachedCssGroup(string name)
		{
			_name = name;
		}

		public override string ToString()
		{
			return string.Format(_name + " (type: {0})", base.ToString());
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
		/// Starts from the configuration's modification time, so a group is never reported older
		/// than its configuration. Each member is added to checkedResources before it is queried.
		/// Example: if A depends on B and B depends back on A, a top-level call on A adds B; B then
		/// adds A and recurses into it, and A finds B already checked, so the recursion ends.
		/// </summary>
		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			DateTime lastModifiedTime = ConfigurationManager.LastModifiedTime;
			Dictionary<string, ICachedResource> resources = Resources;
			if (resources.Count > 0)
			{
				// The list is created once here and passed down, so every nested call shares it.
				if (checkedResources == null) { checkedResources = new List<ICachedResource>(); }
				foreach (ICachedResource resource in resources.Values)
				{
					if (!checkedResources.Contains(resource))
					{
						checkedResources.Add(resource);
						DateTime resourceLastModifiedTime = resource.GetLastModifiedTime(checkedResources);
						if (lastModifiedTime < resourceLastModifiedTime)
						{
							lastModifiedTime = resourceLastModifiedTime;
						}
					}
				}
			}
			return lastModifiedTime;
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
		/// In client debug mode a group banner comes first. A newline goes only between members
		/// that are actually written, so members skipped as already written leave no blank lines.
		/// </summary>
		public virtual void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			Dictionary<string, ICachedResource> resources = Resources;
			if (ConfigurationManager.ClientDebug)
			{
				response.Write(string.Format("/** GROUP : {0} **/\r\n", _name));
			}
			if (resources.Count > 0)
			{
				if (writtenResources == null) { writtenResources = new List<ICachedResource>(); }
				bool first = true;
				foreach (ICachedResource resource in resources.Values)
				{
					if (!writtenResources.Contains(resource))
					{
						writtenResources.Add(resource);
						if (first)
						{
							first = false;
						}
						else
						{
							// add newline
							response.Write("\n");
						}
						resource.WriteContents(response, resourceType, writtenResources);
					}
				}
			}
		}

		public string ContentType
		{
			get { return "text/css"; }
		}

		/// <summary>
		/// Uses a double-checked lock. The outer test keeps the common path lock-free, and the
		/// inner test stops a waiting thread from rebuilding again right after another thread has
		/// finished.
		/// </summary>
		protected virtual Dictionary<string, ICachedResource> Resources
		{
			get
			{
				// update resources if needed
				if (_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
				{
					// start in-use section
					lock (_inUse)
					{
						// The check time is taken before resolving. A configuration change made
						// during resolution therefore looks newer and causes one more rebuild on a
						// later access.
						if (_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
						{
							// store the check time
							DateTime checkTime = DateTime.Now;

							// resolve the resources
							_resources = ResolveResources(new Dictionary<string, ICachedResource>());

							// set the last check time, round to second because the file modification time ignores milliseconds. Otherwise one group may refresh once often because it is seen as out of date.
							_lastCheckTime = Utils.getDateTimeToSeconds(checkTime);
						}
					}
				}

				return _resources;
			}
		}

		/// <summary>
		/// Finds the group by name in three places, in this order. Core groups use the core path.
		/// Editor groups use the editor's URL plus its theme path. Model groups use the model's URL
		/// and have no theme path. If no group is found, the dictionary comes back unchanged.
		/// Entries are added in this order: dependencies, then files, then extension groups.
		/// </summary>
		protected virtual Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
		{
			string basePath = ConfigurationManager.RootPath;
			string themePath = string.Empty;

			// Load the resource-group from any location
			XmlNode resourceGroup = ConfigurationManager.GetXmlNode("/cfg:Configuration/cfg:resources/cfg:groups/cfg:group[@name = \"" + _name + "\"]");
			if (resourceGroup != null)
			{
				// this resource-group is a core resource, so use the core path
				basePath = ConfigurationManager.CorePath;
			}
			else
			{
				// try loading a resourcegroup from an editor
				resourceGroup = ConfigurationManager.GetXmlNode("/cfg:Configuration/cfg:editors/cfg:editor[@name]/edt:Configuration/edt:resources/cfg:groups/cfg:group[@name = \"" + _name + "\"]");
				if (resourceGroup != null)
				{
					// get the editor that contains the resourceGroup and use its path as base path
					XmlAttribute editorNameAttribute = ((XmlAttribute)resourceGroup.SelectSingleNode("../../../../@name", ConfigurationManager.NamespaceManager));
					string editor = editorNameAttribute.Value;
					basePath = ConfigurationManager.GetEditorUrl(editor);
					themePath = ConfigurationManager.GetEditorTextValue(editor, "edt:Configuration/edt:settings/edt:theme/edt:path");
				}
				else
				{
					// try loading a resourcegroup from a model
					resourceGroup = ConfigurationManager.GetXmlNode("/cfg:Configuration/cfg:models/cfg:model[@name]/edt:Configuration/edt:resources/cfg:groups/cfg:group[@name = \"" + _name + "\"]");
					if ( resourceGroup != null )
					{
						// get the editor that contains the resourceGroup and use its path as base path
						XmlAttribute editorNameAttribute = ((XmlAttribute)resourceGroup.SelectSingleNode("../../../../@name", ConfigurationManager.NamespaceManager));
						basePath = ConfigurationManager.GetModelUrl(editorNameAttribute.Value);
					}
				}
			}

			// if none found, stop. Perhaps this is an external group.
			if (resourceGroup != null)
			{
				// Process dependencies
				XmlNodeList dependencies = resourceGroup.SelectNodes(".//cfg:dependencies/cfg:dependency[not(normalize-space(.) = \"" + _name + "\")]", ConfigurationManager.NamespaceManager);
				foreach (XmlElement child in dependencies)
				{
					string dependencyName = child.InnerText.Trim();
					string dependencyGroupResourceName = "group-css::" + dependencyName;
					if (dependencyName != _name && !resources.ContainsKey(dependencyGroupResourceName))
					{
						// The delegate builds a new group from the dependency name for this key,
						// and CachedResourcesManager hands back the resource to store.
						resources.Add(dependencyGroupResourceName, CachedResourcesManager.GetResource(dependencyGroupResourceName, delegate
						{
							return new CachedCssGroup(dependencyName);
						}));
					}
				}

				// Process files
				XmlNodeList fileset = resourceGroup.SelectNodes(".//cfg:fileset/cfg:file[@type='style']", ConfigurationManager.NamespaceManager);
				foreach (XmlElement child in fileset)
				{
					string path = child.InnerText.Trim();
					// For example, "{ThemePath}main.css" becomes CombineUrls(themePath,
					// "main.css"). For core and model groups themePath is empty.
					if (path.StartsWith("{ThemePath}"))
					{
						path = Utils.CombineUrls(themePath, path.Substring("{ThemePath}".Length));
					}
					// Keys use the mapped physical path, so the same file listed twice in this
					// group, even through different URLs that map to it, gets one entry.
					path = Utils.MapPath(Utils.CombineUrls(basePath, path));
					string fileLocalName = "file::" + path;
					if (!resources.ContainsKey(fileLocalName))
					{
						resources.Add(fileLocalName, CachedResourcesManager.GetResource(fileLocalName, delegate
						{
							return new CachedCssFile(path);
						}));
					}
				}

				// Selects the insertafter entries of extensions that target this group. It only
				// looks at extension groups whose name is registered as a resource extension in
				// the configuration. Each entry names another group, which is added after this
				// group's own files.
				XmlNodeList groupExtensions = ConfigurationManager.GetXmlNodeList("/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:resources/cfg:extensiongroups/cfg:extensiongroup[(@name=/cfg:Configuration/cfg:*/cfg:*/edt:Configuration/edt:extensions/ext:resourceextensions/ext:resourceextension) or (@name=/cfg:Configuration/cfg:*/cfg:editor/edt:Configuration/edt:settings/edt:resourceextensions/edt:resourceextension)]/cfg:extension[@target = \"" + _name + "\"]/cfg:insertafter");
				foreach (XmlElement child in groupExtensions)
				{
					string groupExtensionName = child.InnerText.Trim();
					string groupExtensionResourceName = "group-css::" + groupExtensionName;
					// Unlike dependencies, there is no self-name check here. Repeat visits are
					// stopped only by the shared lists in the recursive calls.
					if (!resources.ContainsKey(groupExtensionResourceName))
					{
						resources.Add(groupExtensionResourceName, CachedResourcesManager.GetResource(groupExtensionResourceName, delegate
						{
							return new CachedCssGroup(groupExtensionName);
						}));
					}
				}
			}

			// return resources
			return resources;
		}
	}
}
