/*
 * Selects editor extension elements from the configuration for one editor, view and control, and
 * turns the dependency groups of the matching add-extensions into cached script or style group
 * resources. GetExtensions queries the editor's extension nodes by type and action and filters
 * them through IsApplicable. GetDependencies collects distinct group names from the
 * add-extensions, and AddJsResources and AddCssResources register one cached group per name in a
 * dictionary the caller owns. No state is held here; each call rereads the configuration through
 * ConfigurationManager.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// Reads the editor extensions (ext:editorextension[@target]/ext:{type}/ext:add|ext:remove/ext:extension) that apply
	/// to a view and control, and adds the resource groups they depend on.
	/// </summary>
	public static class ExtensibilityUtils
	{
		public static List<XmlElement> GetAddExtensions(string editor, string view, string control, string extensionType)
		{
			return GetExtensions(editor, view, control, extensionType, "add");
		}

		public static List<XmlElement> GetRemoveExtensions(string editor, string view, string control, string extensionType)
		{
			return GetExtensions(editor, view, control, extensionType, "remove");
		}

		public static void AddJsResources(string editor, string view, string control, string extensionType, Dictionary<string, ICachedResource> resources)
		{
			foreach (string group in GetDependencies(editor, view, control, extensionType))
			{
				// The key prefix differs per kind, so a script group and a style group of the same
				// name do not collide in one dictionary; an entry already present, from this or an
				// earlier call, is kept as it is.
				string key = "group-js::" + group;
				if (!resources.ContainsKey(key))
				{
					resources.Add(key, CachedResourcesManager.GetResource(key, () => new CachedJsGroup(group)));
				}
			}
		}

		public static void AddCssResources(string editor, string view, string control, string extensionType, Dictionary<string, ICachedResource> resources)
		{
			foreach (string group in GetDependencies(editor, view, control, extensionType))
			{
				string key = "group-css::" + group;
				if (!resources.ContainsKey(key))
				{
					resources.Add(key, CachedResourcesManager.GetResource(key, () => new CachedCssGroup(group)));
				}
			}
		}

		private static List<string> GetDependencies(string editor, string view, string control, string extensionType)
		{
			List<string> groups = new List<string>();
			foreach (XmlElement extension in GetAddExtensions(editor, view, control, extensionType))
			{
				foreach (XmlElement dependency in extension.SelectNodes("ext:dependencies/cfg:dependency", ConfigurationManager.NamespaceManager))
				{
					// Group names are trimmed, blank ones are dropped and repeats across
					// extensions are kept once in first-seen order, so two extensions that both
					// name " Base " give a single "Base".
					string group = dependency.InnerText.Trim();
					if (group.Length > 0 && !groups.Contains(group)) groups.Add(group);
				}
			}
			return groups;
		}

		private static List<XmlElement> GetExtensions(string editor, string view, string control, string extensionType, string action)
		{
			List<XmlElement> result = new List<XmlElement>();
			// Without an editor name nothing is looked up and the list is empty, so the
			// Add*Resources methods then add nothing.
			if (string.IsNullOrEmpty(editor)) return result;
			foreach (XmlElement extension in ConfigurationManager.GetEditorExtensionsXmlNodeList(editor, string.Format("ext:{0}/ext:{1}/ext:extension", extensionType, action)))
			{
				// A null view or control is treated as an empty name, so it matches only a "*"
				// entry or an entry whose name or id is empty.
				if (IsApplicable(extension, view ?? "", control ?? ""))
				{
					result.Add(extension);
				}
			}
			return result;
		}

		private static bool IsApplicable(XmlElement extension, string view, string control)
		{
			string disabled = extension.GetAttribute("disabled");
			// Only the exact strings "true" and "1" disable an extension; "True" or "yes" leave it
			// active.
			if (disabled == "true" || disabled == "1") return false;
			XmlNodeList views = extension.SelectNodes("ext:apply/ext:view", ConfigurationManager.NamespaceManager);
			if (views.Count == 0) return true;
			foreach (XmlElement viewNode in views)
			{
				string name = viewNode.GetAttribute("name");
				// View names compare case-insensitively with dots and underscores treated alike,
				// so a view "Dashboard.aspx" matches an entry named "dashboard_aspx".
				if (name == "*" || string.Equals(name.Replace('.', '_'), view.Replace('.', '_'), StringComparison.OrdinalIgnoreCase))
				{
					XmlNodeList controls = viewNode.SelectNodes("ext:control|ext:container/ext:control", ConfigurationManager.NamespaceManager);
					// A matching view that lists no controls applies to every control; otherwise a
					// control id must match exactly, case included, or be "*". A matching view
					// that names only other controls does not end the search, and later view
					// entries are still checked.
					if (controls.Count == 0) return true;
					foreach (XmlElement controlNode in controls)
					{
						string id = controlNode.GetAttribute("id");
						if (id == "*" || id == control) return true;
					}
				}
			}
			return false;
		}
	}
}
