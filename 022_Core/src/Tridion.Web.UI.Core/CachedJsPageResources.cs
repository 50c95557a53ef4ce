/*
 * Collects all the JavaScript one page needs. The set is the page's configuration script, the
 * TridionManager's dependency groups, the resources declared on the page type (through the base
 * class), the scripts of every child control type, the command-extension dependencies of the
 * page's editor, and its theme and environment groups. Entries are keyed so that a group or type
 * reached several ways is added once. The modified time is the later of the .aspx file's time and
 * those resources' time.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using Tridion.Web.UI.Controls;
using Tridion.Web.UI.Core.Controls;
using Tridion.Web.UI.Core.Extensibility.Interfaces;

namespace Tridion.Web.UI.Core
{
	internal class CachedJsPageResources : CachedJsControlResources
	{
		private string _pagePath;
		private TridionPage _tridionPage;
		private Controls.TridionManager _tridionManager;

		private ICachedResource _file;

		public CachedJsPageResources(TridionPage page) : base(page)
		{
			_tridionPage = page;
			_tridionManager = page.TridionManager;
			// The physical path of the requested .aspx serves as both the file-resource key and
			// the configuration-script key.
			_pagePath = page.MapPath(page.Request.Url.LocalPath);
		}

		public override DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			DateTime result;

			// The page file resource is fetched on first use and then reused for later checks.
			if (_file == null) _file = CachedResourcesManager.GetResource("file::" + _pagePath, delegate { return new CachedFile(_pagePath); });
			DateTime fileTime = _file.GetLastModifiedTime(checkedResources);		  // actual .aspx file
			DateTime baseTime = base.GetLastModifiedTime(resourceType, checkedResources);		    // resources declared in the page
			// Whichever is later wins, so editing either the .aspx or any resource it pulls in
			// changes the page's time.
			result = (fileTime > baseTime) ? fileTime : baseTime;
			return result;
		}

		public override void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			Dictionary<string, ICachedResource> resources = this.Resources;
			if (resources.Count > 0)
			{
				if (writtenResources == null) writtenResources = new List<ICachedResource>();

				bool first = true;
				foreach (ICachedResource res in resources.Values)
				{
					// Entries already in the shared list are skipped, so a group reached both from
					// this page and from a child is written once.
					if (!writtenResources.Contains(res))
					{				// usually, writtenResouces are already initialized here, but who know...
						writtenResources.Add(res);

						if (first) first = false;
						else response.Write("\n");
						res.WriteContents(response, resourceType, writtenResources);
					}
				}
			}
		}

		protected override Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
		{
			// page configuration
			const string prefix = "configuration-js::";
			string path = prefix + _pagePath;
			// The configuration entry is keyed by the physical page path, so each page gets its
			// own configuration script.
			ICachedResource ccr = CachedResourcesManager.GetResource(path, delegate { return new CachedJsPageConfiguration(_tridionPage); });
			resources.Add(path, ccr);

			// groups for TridionManager

			_tridionManager.dependencies.ForEach(delegate(HtmlGenericControl entry)
																					 {
																								 // Trimmed group names become "group-js::" keys, the
																								 // same form used by the command-extension, theme and
																								 // environment entries below, so one group is never
																								 // added twice.
																								 string dependencyGroupName = entry.InnerText.Trim();
																								 string dependencyPath = "group-js::" + dependencyGroupName;		// to use as dependency key
																								 if (!resources.ContainsKey(dependencyPath))
																								 {
																									 ICachedResource dpccr = CachedResourcesManager.GetResource(dependencyPath, delegate { return new CachedJsGroup(dependencyGroupName); });
																									 resources.Add(dependencyPath, dpccr);
																								 }
																					 });

			// process page itself
			base.ResolveResources(resources);

			// local controls
			AddLocalIncludesForChildControls(_tridionPage, resources);  // "local" scripts must be added after all "registered" scripts are added

			// check command extensions
			XmlNodeList cmdExtensionLocalDependencyNodesList = ConfigurationManager.GetEditorExtensionsXmlNodeList(_tridionPage.Editor, "ext:commandextensions/ext:dependencies/cfg:dependency");

			// These dependencies come from the extension configuration of the page's editor;
			// groups already present are not added again.
			foreach (XmlElement cmdExtensionNode in cmdExtensionLocalDependencyNodesList)
			{
				string dependencyGroupName = cmdExtensionNode.InnerText.Trim();
				string dependencyPath = "group-js::" + dependencyGroupName;
				if (!resources.ContainsKey(dependencyPath))
				{
					ICachedResource dpccr = CachedResourcesManager.GetResource(dependencyPath, delegate { return new CachedJsGroup(dependencyGroupName); });
					resources.Add(dependencyPath, dpccr);
				}
			}

			// theme and environment resource groups

			string editor = _tridionPage.Editor;

			// A missing or empty theme setting adds nothing, and the environment setting below is
			// handled the same way.
			string themeGroup = ConfigurationManager.GetEditorTextValue(editor, "edt:Configuration/edt:settings/edt:theme/edt:resourcegroup");
			if (!string.IsNullOrEmpty(themeGroup))
			{
				string themeGroupPath = "group-js::" + themeGroup;
				if (!resources.ContainsKey(themeGroupPath))
				{
					ICachedResource themeCcr = CachedResourcesManager.GetResource(themeGroupPath, delegate { return new CachedJsGroup(themeGroup); });
					resources.Add(themeGroupPath, themeCcr);
				}
			}

			string environmentGroup = ConfigurationManager.GetEditorTextValue(editor, "edt:Configuration/edt:settings/edt:environment/edt:resourcegroup");
			if (!string.IsNullOrEmpty(environmentGroup))
			{
				string environmentGroupPath = "group-js::" + environmentGroup;
				if (!resources.ContainsKey(environmentGroupPath))
				{
					ICachedResource environmentCcr = CachedResourcesManager.GetResource(environmentGroupPath, delegate { return new CachedJsGroup(environmentGroup); });
					resources.Add(environmentGroupPath, environmentCcr);
				}
			}

			return resources;
		}

		/// <summary>
		/// Walks the control tree depth first; each control type is added once however many
		/// instances the page holds.
		/// </summary>
		private void AddLocalIncludesForChildControls(Control control, Dictionary<string, ICachedResource> resources)
		{
			foreach (Control child in control.Controls)
			{
				Type controlType = child.GetType();
				// The key has the form "type-js::Namespace.Type(guid)", the same form the
				// control-resource classes use, so the entry is shared with them.
				string path = "type-js::" + controlType.FullName + "(" + controlType.GUID + ")";
				if (!resources.ContainsKey(path))
				{
					ICachedResource ccr = CachedResourcesManager.GetResource(path, delegate { return new CachedJsControlResources(controlType); });
					resources.Add(path, ccr);
				}

				// Descendants are visited before this child's extension resources are added.
				AddLocalIncludesForChildControls(child, resources);

				IExtendableTridionControl probablyExtendableControl = child as IExtendableTridionControl;
				if (probablyExtendableControl != null)
				{
					// Extendable controls add their own script entries to the same dictionary,
					// using the editor name taken from the control and the page name.
					probablyExtendableControl.AddJsResources(Utils.GetEditorNameFromControl(child), _tridionPage.Name, resources);
				}
			}
		}
	}
}
