/*
 * Gathers the CSS that a control type depends on into one text/css resource. The sources are the
 * control types named by its dependency attributes, its base type and the resource groups named by
 * its resource attributes, and each becomes a shared entry from CachedResourcesManager.
 * GetLastModifiedTime returns the latest of the configuration time, the control's assembly file
 * and every child, and WriteContents writes each child in turn. Both pass one list of visited
 * resources down the tree, so a resource reached by two routes is handled once and loops between
 * types end. The child dictionary is rebuilt lazily after any configuration change.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI;
using Tridion.Web.UI.Core.Controls;

namespace Tridion.Web.UI.Core
{
	/// <summary>Static reference to CSS include resources declared in custom web controls</summary>
	internal class CachedCssControlResources : ICachedResource
	{
		protected Type _controlType;
		protected Dictionary<String, ICachedResource> _resources;
		private ICachedResource _assemblyFile;
        /// <summary>
        /// Kept apart from _assemblyFile being null because the lookup can end with no file (empty
        /// assembly location); the flag stops that lookup from running again on every call.
        /// </summary>
        private bool _assemblyFileAcquired = false;
        private string _controlTypeName;
	    /// <summary>
	    /// Time of the last Resources rebuild; starting at MinValue means the first
	    /// configuration-time comparison always forces a build.
	    /// </summary>
	    protected DateTime _lastCheckTime = DateTime.MinValue;
	    /// <summary>
	    /// Per-instance lock guarding both the Resources rebuild and the one-time AssemblyFile
	    /// lookup.
	    /// </summary>
	    private Object _inUse = new Object();

		public CachedCssControlResources(Type controlType)
		{
			_controlType = controlType;
		    _controlTypeName = _controlType.Name;
		}

		public CachedCssControlResources(Control control) : this(control.GetType())
		{
		    
		}

		public override string ToString()
		{
			return _controlTypeName + String.Format(" (type: {0})", base.ToString());
		}

		public virtual DateTime GetLastModifiedTime() { return GetLastModifiedTime(CachedResourceType.Any); }

		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType) { return GetLastModifiedTime(resourceType, null); }

		public virtual DateTime GetLastModifiedTime(List<ICachedResource> checkedResources) { return GetLastModifiedTime(CachedResourceType.Any, checkedResources); }

		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			// Starting from the configuration time means a configuration change alone makes this
			// resource newer, even if no file changed.
			DateTime result = ConfigurationManager.LastModifiedTime;

			if (checkedResources == null) checkedResources = new List<ICachedResource>();

			if (AssemblyFile != null)
			{
				// The list is checked before recursing and passed on, so e.g. two controls from
				// one assembly share one "file::" entry whose time is read only once.
				if (!checkedResources.Contains(AssemblyFile))
				{
					checkedResources.Add(AssemblyFile);
					DateTime time = AssemblyFile.GetLastModifiedTime(checkedResources);
					if (result < time) result = time;
				}
			}

			// Reading Resources may rebuild the dictionary first if configuration changed since
			// the last build.
			Dictionary<string, ICachedResource> resources = this.Resources;
			if (resources.Count > 0)
			{
				foreach (ICachedResource res in resources.Values)
				{
					if (!checkedResources.Contains(res))
					{
						checkedResources.Add(res);
						DateTime time = res.GetLastModifiedTime(checkedResources);
						if (result < time) result = time;
					}
				}
			}

			return result;
		}

        public void WriteContents(HttpResponse response) { WriteContents(response, CachedResourceType.Any); }

        public void WriteContents(HttpResponse response, CachedResourceType resourceType) { WriteContents(response, resourceType, null); }

        public virtual void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			Dictionary<string, ICachedResource> resources = this.Resources;

			if (resources.Count > 0)
			{
				if (writtenResources == null) writtenResources = new List<ICachedResource>();

				// Children are separated by a newline, with none before the first or after the
				// last written child.
				bool first = true;
				foreach (ICachedResource res in resources.Values)
				{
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

		public string ContentType { get { return "text/css"; } }

	    protected Dictionary<string, ICachedResource> Resources
	    {
	        get
	        {
	            // Double-checked lock: the outer test skips locking on the usual path, and the
	            // inner test repeats it because another thread may have rebuilt while this one
	            // waited.
	            if (_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
	            {
	                lock (_inUse)
	                {
	                    if (_resources == null || ConfigurationManager.LastModifiedTime > _lastCheckTime)
	                    {
	                        // Captured before resolving, so a configuration time that falls during
	                        // resolution is still later than _lastCheckTime and causes another
	                        // rebuild.
	                        DateTime thisCheckTime = DateTime.Now;
	                        // A fresh dictionary is filled completely before the field is
	                        // replaced, so readers outside the lock see either the old set or the
	                        // whole new one.
	                        _resources = ResolveResources(new Dictionary<string, ICachedResource>());
	                        _lastCheckTime = thisCheckTime;
	                    }
	                }
	            }
	            return _resources;
	        }
	    }

	    protected virtual Dictionary<string, ICachedResource> ResolveResources(Dictionary<string, ICachedResource> resources)
        {
	        // Passing false reads only attributes declared on this exact type; inherited ones come
	        // in through the base-type entry added below.
	        ControlResourcesDependencyAttribute[] resourceDepAttributes = _controlType.GetCustomAttributes(typeof (ControlResourcesDependencyAttribute), false) as ControlResourcesDependencyAttribute[];
	        foreach (ControlResourcesDependencyAttribute resDepAttr in resourceDepAttributes)
	        {
                List<Type> depControlTypes = resDepAttr.Dependencies;
                depControlTypes.ForEach(delegate(Type typeEntry)
                                        {
                                            // A type listing itself as a dependency is skipped so
                                            // it does not become its own child.
                                            if (typeEntry != _controlType)
                                            {
                                                // The key has the form
                                                // "type-css::Namespace.Type(guid)", the same form as
                                                // the base-type key, so a type reached as a
                                                // dependency and as a base type maps to one shared
                                                // cached entry.
                                                string key = "type-css::" + typeEntry.FullName + "(" + typeEntry.GUID + ")";
                                                if (!resources.ContainsKey(key))
                                                    resources.Add(key, CachedResourcesManager.GetResource(key, delegate { return new CachedCssControlResources(typeEntry); }));
                                            }
                                        });
	        }

	        // Each base type gets its own instance that resolves its own base in turn, so the
	        // chain climbs until BaseType is null.
	        Type baseType = _controlType.BaseType;
            if (baseType != null)
            {
                string key2 = "type-css::" + baseType.FullName + "(" + baseType.GUID + ")";
                if (!resources.ContainsKey(key2))
                    resources.Add(key2, CachedResourcesManager.GetResource(key2, delegate { return new CachedCssControlResources(baseType); }));
            }

	        ControlResourcesAttribute[] includesAttributes = _controlType.GetCustomAttributes(typeof (ControlResourcesAttribute), false) as ControlResourcesAttribute[];
            foreach (ControlResourcesAttribute incAttr in includesAttributes)
            {
            	string resourceGroupName = incAttr.ResourceGroupName;
            	// Groups are keyed by name alone, so every control naming the same group shares
            	// one CachedCssGroup.
            	string key = "group-css::" + resourceGroupName;
            	if (!resources.ContainsKey(key))
            		resources.Add(key, CachedResourcesManager.GetResource(key, delegate { return new CachedCssGroup(resourceGroupName); }));
            }

	        return resources;
        }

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
							// An empty location leaves _assemblyFile null, and then only the
							// configuration time and the children count toward the modified time.
							string assemblyLocation = _controlType.Assembly.Location;
							if (!String.IsNullOrEmpty(assemblyLocation))
							{
								string path = "file::" + assemblyLocation;
								_assemblyFile = CachedResourcesManager.GetResource(path, delegate { return new CachedFile(assemblyLocation); });
							}
							_assemblyFileAcquired = true;
						}
					}
				}
				return _assemblyFile;
			}
		}
	}
}
