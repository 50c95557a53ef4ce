/*
 * Collects every CSS resource a page needs into one set. In order, that is the fixed core group,
 * the page manager's dependencies, the editor's command-extension dependencies, whatever the base
 * class resolves for the page, per-type resources for every control in the page tree, and finally
 * the editor's theme and environment groups. Its last-modified time also includes the page's own
 * source file, so editing the page invalidates the set. Writing joins the members the way a group
 * does, but without a group banner.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Xml;
using Tridion.Web.UI.Core.Analytics;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Extensibility.Interfaces;
using Tridion.Web.UI.Controls;

namespace Tridion.Web.UI.Core
{
	/// <summary>
	/// CachedCssPageResource gathers all CSS resources used in a page and applies all resource links
	/// </summary>
	class CachedCssPageResources : CachedCssControlResources
	{
		private string _pagePath;
		private TridionPage _tridionPage;
		private Tridion.Web.UI.Core.Controls.TridionManager _tridionManager;
		/// <summary>
		/// The page's own source file as a cached resource. It is fetched once, on the first
		/// last-modified query.
		/// </summary>
		private ICachedResource _file;

		public CachedCssPageResources(TridionPage page) : base(page)
		{
			_tridionPage = page;
			_tridionManager = page.TridionManager;
			// Maps the requested URL's local path to a physical path, so the tracked file is the
			// one that served the request.
			_pagePath = page.MapPath(page.Request.Url.LocalPath);
		}

		/// <summary>
		/// Returns the later of the page file's time and the base result, so changes to either the
		/// page or any stylesheet count.
		/// </summary>
		public override DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			// get last modified time of the containing page
			if ( _file == null )
			{
				string path = "file::" + _pagePath;
				_file = CachedResourcesManager.GetResource(path, delegate
				{
					return new CachedFile(_pagePath);
				});
			}
			DateTime pageLastModiefiedTime = _file.GetLastModifiedTime(checkedResources);

			// get last modifief time of its stylesheets
			DateTime resourcesLastModiefiedTime = base.GetLastModifiedTime(resourceType, checkedResources);

			// determine the last modified time of both
			DateTime lastModifiedTime = pageLastModiefiedTime > resourcesLastModiefiedTime ? pageLastModiefiedTime : resourcesLastModiefiedTime;

			// return the last modified time
			return lastModifiedTime;
		}

		/// <summary>
		/// Same joining logic as a group, but the debug banner is left out.
		/// </summary>
		public override void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			Dictionary<string, ICachedResource> resources = Resources;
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

		protected override Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
		{
			// add the garletor.core group, always!
			const string coreGroupName = "GARLETOR.Web.UI.Core";
			string coreGroupPath = "group-css::" + coreGroupName;
			// Added first, with no key check. Dictionary.Add would throw if the incoming
			// dictionary already held this key.
			resources.Add(coreGroupPath, CachedResourcesManager.GetResource(coreGroupPath, delegate
			{
				return new CachedCssGroup(coreGroupName);
			}));

			// add additional dependencies from the manager
			_tridionManager.dependencies.ForEach(delegate(HtmlGenericControl entry)
			{
				string dependencyGroupName = entry.InnerText.Trim();
				string dependencyGroupPath = "group-css::" + dependencyGroupName;
				if (!resources.ContainsKey(dependencyGroupPath))
				{
					resources.Add(dependencyGroupPath, CachedResourcesManager.GetResource(dependencyGroupPath, delegate
					{
						return new CachedCssGroup(dependencyGroupName);
					}));
				}
			});

			// add additional globally defined dependencies
			XmlNodeList globalDependencies = ConfigurationManager.GetEditorExtensionsXmlNodeList(_tridionPage.Editor, "ext:commandextensions/ext:dependencies/cfg:dependency");
			foreach (XmlElement child in globalDependencies)
			{
				string dependencyGroupName = child.InnerText.Trim();
				string dependencyGroupResourceName = "group-css::" + dependencyGroupName;
				if (!resources.ContainsKey(dependencyGroupResourceName))
				{
					resources.Add(dependencyGroupResourceName, CachedResourcesManager.GetResource(dependencyGroupResourceName, delegate
					{
						return new CachedCssGroup(dependencyGroupName);
					}));
				}
			}

			// The return value is not used; this method goes on with the dictionary it passed in.
			base.ResolveResources(resources);

			// Runs after the base resolve, so per-type control resources come after anything the
			// base adds.
			AddLocalIncludesForChildControls(_tridionPage, resources);

			// auto-add theme css group if any
			string currentEditor = _tridionPage.Editor;
			string themeGroup = ConfigurationManager.GetEditorTextValue(currentEditor, "edt:Configuration/edt:settings/edt:theme/edt:resourcegroup");
			// If the editor defines no theme group, nothing is added.
			if ( !String.IsNullOrEmpty(themeGroup) )
			{
				string themeGroupName = "group-css::" + themeGroup;
				if (!resources.ContainsKey(themeGroupName))
				{
					resources.Add(themeGroupName, CachedResourcesManager.GetResource(themeGroupName, delegate
					{
						return new CachedCssGroup(themeGroup);
					}));
				}
			}

			// auto-add environment css group if any
			string environmentGroup = ConfigurationManager.GetEditorTextValue(currentEditor, "edt:Configuration/edt:settings/edt:environment/edt:resourcegroup");
			if (!String.IsNullOrEmpty(environmentGroup))
			{
				string environmentGroupName = "group-css::" + environmentGroup;
				if (!resources.ContainsKey(environmentGroupName))
				{
					resources.Add(environmentGroupName, CachedResourcesManager.GetResource(environmentGroupName, delegate
					{
						return new CachedCssGroup(environmentGroup);
					}));
				}
			}
			return resources;
		}

		/// <summary>
		/// Walks the control tree depth first. Each control type gets one entry, keyed by its full
		/// name and GUID, so many controls of the same type share it. An extendable control adds
		/// its own CSS resources after its children have been handled.
		/// </summary>
		private void AddLocalIncludesForChildControls(Control control, Dictionary<string, ICachedResource> resources)
		{
			foreach (Control child in control.Controls)
			{
				Type controlType = child.GetType();
				string localIncludesName = string.Format("type-css::{0}({1})", controlType.FullName, controlType.GUID);
				if (!resources.ContainsKey(localIncludesName))
				{
					resources.Add(localIncludesName, CachedResourcesManager.GetResource(localIncludesName, delegate
					{
						return new CachedCssControlResources(controlType);
					}));
				}

				AddLocalIncludesForChildControls(child, resources);

				IExtendableTridionControl extendableChild = child as IExtendableTridionControl;
				if (extendableChild != null)
				{
					extendableChild.AddCssResources(Utils.GetEditorNameFromControl(child), _tridionPage.Name, resources);
				}
			}
		}
	}
}
