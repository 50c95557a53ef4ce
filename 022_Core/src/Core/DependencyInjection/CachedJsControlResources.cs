using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Core
{
	#region CachedJsControlResources
	/// <summary>
	/// Represents a collection of all the resource (stylesheets, javascript files, etc.) of a control
	/// along with the .Net assembly of the control and any other resources it has dependencies on.
	/// </summary>
	internal class CachedJsControlResources : ICachedResource
	{
		#region Variables
		/// <summary>
		/// Per instance, so rebuilding one control's resources does not block other controls.
		/// </summary>
		private readonly object _inUse = new object();
		private ICachedResource _assemblyFile;
		private bool _assemblyFileAcquired;
		protected System.Type _controlType;
		private string _controlTypeName;
		protected DateTime _lastCheckTime = DateTime.MinValue;
		protected Dictionary<string, ICachedResource> _resources;
		#endregion

		#region CachedJsControlResources
		/// <summary>
		/// Initializes a new instance of the <c>CachedJsControlResources</c> class.
		/// </summary>
		/// <param name="controlType"></param>
		public CachedJsControlResources(System.Type controlType)
		{
			_controlType = controlType;
			_controlTypeName = _controlType.Name;
		}

		/// <summary>
		/// Returns <c>_controlTypeName</c> as the stringified version of this object.
		/// </summary>
		/// <returns>A string containing the control name.</returns>
		public override string ToString()
		{
			return string.Format(_controlTypeName + " (type: {0})", base.ToString());
		}

		public CachedJsControlResources(Control control)
			: this(control.GetType())
		{

		}
		#endregion

		#region GetLastModifiedTime
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime()
		{
			return GetLastModifiedTime(CachedResourceType.Any);
		}
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <param name="resourceType">The resource type, Any will include all types in the total.</param>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType)
		{
			return GetLastModifiedTime(resourceType, null);
		}
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <param name="checkedResources">The checked resources.</param>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime(List<ICachedResource> checkedResources)
		{
			return GetLastModifiedTime(CachedResourceType.Any, checkedResources);
		}
		/// <summary>
		/// Gets the last modified time.
		/// </summary>
		/// <param name="resourceType">The resource type, Any will include all types in the total.</param>
		/// <param name="checkedResources">The checked resources.</param>
		/// <returns></returns>
		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			// Starts from the configuration time, so the result is never earlier than the last
			// configuration change.
			DateTime result = ConfigurationManager.LastModifiedTime;
			if (checkedResources == null)
			{
				// The same list is passed down through every recursive call. This stops cycles
				// between dependencies and base types, and stops a shared resource from being
				// visited twice.
				checkedResources = new List<ICachedResource>();
			}
			DateTime resourceTime;
			if (AssemblyFile != null && !checkedResources.Contains(AssemblyFile))
			{
				// Added before recursing, so a cycle that leads back to this resource stops at the
				// Contains check.
				checkedResources.Add(AssemblyFile);
				resourceTime = AssemblyFile.GetLastModifiedTime(checkedResources);
				if (result < resourceTime)
				{
					result = resourceTime;
				}
			}
			Dictionary<string, ICachedResource> resources = Resources;
			if (resources.Count > 0)
			{
				foreach (ICachedResource resource in resources.Values)
				{
					if (!checkedResources.Contains(resource))
					{
						checkedResources.Add(resource);
						resourceTime = resource.GetLastModifiedTime(checkedResources);
						if (result < resourceTime)
						{
							result = resourceTime;
						}
					}
				}
			}
			return result;
		}
		#endregion

		#region WriteContents
		public void WriteContents(HttpResponse response)
		{
			WriteContents(response, CachedResourceType.Any);
		}
		public void WriteContents(HttpResponse response, CachedResourceType resourceType)
		{
			WriteContents(response, resourceType, null);
		}
		/// <summary>
		/// Only Resources are written, not the assembly file, which is used only for timestamps. A
		/// resource already in writtenResources is skipped, so a shared base type appears once.
		/// </summary>
		public virtual void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			Dictionary<string, ICachedResource> resources = Resources;
			if (resources.Count > 0)
			{
				if (writtenResources == null)
				{
					writtenResources = new List<ICachedResource>();
				}
				bool first = true;
				foreach (ICachedResource resource in resources.Values)
				{
					if (!writtenResources.Contains(resource))
					{
						writtenResources.Add(resource);
						// The separator is written only between resources actually written, so
						// skipped entries add no blank lines.
						if (first)
						{
							first = false;
						}
						else
						{
							response.Write("\n");
						}
						resource.WriteContents(response, resourceType, writtenResources);
					}
				}
			}
		}

		public string ContentType
		{
			get
			{
				return "text/javascript";
			}
		}
		#endregion

		#region Resources
		/// <summary>
		/// Gets all the resources of the control (except its assembly file).
		/// </summary>
		/// <value>The resources.</value>
		/// <remarks>The following are checked/loaded:
		/// <para>* Other CachedJsControlResources this one depends on</para>
		/// <para>* CachedJsControlResources based on the baseType</para>
		/// <para>* Specific resource groups</para>
		/// <para>Note that this property may be called multiple times and so ResolveResources may
		/// as well, so this function takes care to cache the resources itself.</para></remarks>
		protected Dictionary<string, ICachedResource> Resources
		{
			get
			{
				// Rebuilt only when the configuration is strictly newer than the last resolution.
				// An equal timestamp keeps the cached dictionary.
				if (_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
				{
					lock (_inUse)
					{
						if (_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
						{
							DateTime now = DateTime.Now;
							// A new dictionary is filled and then swapped in, so readers outside
							// the lock see either the old or the new one, never a partial one.
							_resources = ResolveResources(new Dictionary<string, ICachedResource>());
							_lastCheckTime = now;
						}
					}
				}
				return _resources;
			}
		}

		protected virtual Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
		{
			// Inherited attributes are not read. A base type's own attributes are reached through
			// the base-type resource added below.
			ControlResourcesDependencyAttribute[] resourceDependencyAttributes = _controlType.GetCustomAttributes(typeof(ControlResourcesDependencyAttribute), false) as ControlResourcesDependencyAttribute[];
			string resourceName;
			foreach (var resourceDependencyAttribute in resourceDependencyAttributes)
			{
				var dependencies = resourceDependencyAttribute.Dependencies;
				dependencies.ForEach((typeEntry) =>
				{
					// A type listing itself as a dependency is ignored, so it does not register
					// itself.
					if (_controlType != typeEntry)
					{
						// This uses the same key format as the base-type entry, so a type that is
						// both a dependency and the base type is added only once.
						resourceName = string.Format("type-js::{0}({1})", typeEntry.FullName, typeEntry.GUID);
						if (!resources.ContainsKey(resourceName))
						{
							resources.Add(resourceName, CachedResourcesManager.GetResource(resourceName, () => new CachedJsControlResources(typeEntry)));
						}
					}
				});
			}

			// Each level adds its own base type, so the whole inheritance chain is covered. The
			// chain ends at a type whose BaseType is null.
			System.Type baseType = _controlType.BaseType;
			if (baseType != null)
			{
				resourceName = string.Format("type-js::{0}({1})", baseType.FullName, baseType.GUID);
				if (!resources.ContainsKey(resourceName))
				{
					resources.Add(resourceName, CachedResourcesManager.GetResource(resourceName, () => new CachedJsControlResources(baseType)));
				}
			}

			ControlResourcesAttribute[] controlResources = _controlType.GetCustomAttributes(typeof(ControlResourcesAttribute), false) as ControlResourcesAttribute[];
			foreach (var controlResourcesAttribute in controlResources)
			{
				string resourceGroupName = controlResourcesAttribute.ResourceGroupName;
				// The "group-js::" prefix keeps group keys apart from the "type-js::" keys.
				resourceName = "group-js::" + resourceGroupName;
				if (!resources.ContainsKey(resourceName))
				{
					resources.Add(resourceName, CachedResourcesManager.GetResource(resourceName, () => new CachedJsGroup(resourceGroupName)));
				}
			}

			return resources;
		}

		/// <summary>
		/// Gets the file in which the control definition is present.
		/// </summary>
		/// <value>The assembly file; might be null.</value>
		/// <remarks>Note that this property may be called multiple times and so ResolveAssemblyFile may as well, so
		/// this function takes care to cache the resources itself.</remarks>
		private ICachedResource AssemblyFile
		{
			get
			{
				if (!_assemblyFileAcquired)
				{
					lock (_inUse)
					{
						if (!_assemblyFileAcquired)
						{
							string fileName;

							// Assembly.Location is empty for assemblies loaded from memory. In
							// that case no file is tracked and AssemblyFile stays null.
							if (!string.IsNullOrEmpty(fileName = _controlType.Assembly.Location))
							{
								_assemblyFile = CachedResourcesManager.GetResource("file::" + fileName, () => new CachedFile(fileName));
							}

							// This is set even when no file was found, so the lookup is not
							// repeated.
							_assemblyFileAcquired = true;
						}
					}
				}
				return _assemblyFile;
			}
		}

		#endregion
	}
	#endregion
}
