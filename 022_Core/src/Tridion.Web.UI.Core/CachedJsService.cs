/*
 * Produces the JavaScript client proxy for a WCF service declared by an .svc file. ResolveAssembly
 * reads the file's ServiceHost directive to find the service class, and the optional Assembly
 * directive to find its assembly. It then picks the class or interface that has
 * ServiceContractAttribute, and Contents asks ProxyGenerator for a script, which
 * PreprocessContents turns into asynchronous calls and runs through the script filters. The script
 * is cached; when file monitoring is on, it is checked against the .svc and assembly file times at
 * most once per monitor interval. The resource type given at construction limits which requests
 * get real content and times.
 */
using System;
using System.Configuration;
using System.Reflection;
using System.ServiceModel;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Script.Services;
using System.Collections.Generic;

using Tridion.Web.UI.Core.Configuration.Resources.Filtering;

namespace Tridion.Web.UI.Core
{
	internal class CachedJsService : ICachedResource
	{
		private const string replacementSync = ",userContext,sync)";

		private string _contents;
		private string _path;

		private Assembly _assembly;
		private Type _serviceInterfaceType;

		private ICachedResource _assemblyFile;
		private DateTime _lastCheckTime = DateTime.MinValue;             // we actually have to remember the moment the file modification date was checked only for file comparison operations (when file event monitoring is disabled)

		/// <summary>
		/// Captures the quoted name in a directive such as &lt;%@ Assembly Name="X" %&gt;.
		/// </summary>
		private static Regex regexAssembly = new Regex("<%@\\s*Assembly\\s+Name\\s*=\\s*\\x22([^%]*)\\x22\\s*%>", RegexOptions.Compiled);
		private static Regex regexClass = new Regex(@"<%@\s*ServiceHost\b.*\bService\s*=\s*\x22([^\s]*)\x22", RegexOptions.Compiled);      // <%@ServiceHost language="c#" Debug="true" Service="Tridion.Web.UI.Core.ScriptModeService" %>
		/// <summary>
		/// Matches ", userContext)" with any spacing; "f(a, userContext )" becomes
		/// "f(a,userContext,sync)".
		/// </summary>
		private static Regex regexSync = new Regex(",\\s*userContext\\s*\\)", RegexOptions.Compiled);
		/// <summary>
		/// Static, so content rebuilds and file acquisition for every service proxy share a single
		/// lock.
		/// </summary>
		private static object _inUse = new object();

		private CachedResourceType _resourceType;

		internal CachedJsService(string path, CachedResourceType resourceType)
		{
			_path = path;
			_resourceType = resourceType;
		}

		public override string ToString()
		{
			return String.Format(_path + " (type: {0})", base.ToString());
		}

		public string ContentType { get { return "text/javascript"; } }

		protected string makeFileComment(string text)
		{
			return string.Format("// {0} \r\n", text);
		}

		public virtual DateTime GetLastModifiedTime() { return GetLastModifiedTime(CachedResourceType.Any); }

		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType) { return GetLastModifiedTime(resourceType, null); }

		public virtual DateTime GetLastModifiedTime(List<ICachedResource> checkedResources) { return GetLastModifiedTime(CachedResourceType.Any, checkedResources); }

		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			// A match happens when either side is Any or both types are equal; a mismatch reports
			// MinValue, so this resource never makes a result of another type newer.
			if (_resourceType == CachedResourceType.Any || resourceType == CachedResourceType.Any || resourceType == _resourceType)
			{
				DateTime result = SvcFile.GetLastModifiedTime(checkedResources);
				// Resolving here lets the assembly file's time count even before any content has
				// been generated.
				ResolveAssembly();
				if (_assemblyFile != null)
				{
					DateTime assemblyFileTime = _assemblyFile.GetLastModifiedTime(checkedResources);
					if (assemblyFileTime > result) result = assemblyFileTime;
				}
				return result;
			}
			else return DateTime.MinValue;
		}

		public void WriteContents(HttpResponse response) { WriteContents(response, CachedResourceType.Any); }

		public void WriteContents(HttpResponse response, CachedResourceType resourceType) { WriteContents(response, resourceType, null); }

		public void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			if (_resourceType == CachedResourceType.Any || resourceType == CachedResourceType.Any || resourceType == _resourceType)
			{
				response.Write(this.Contents);
			}
			else
			{
				// A mismatched request gets no script; in client debug mode it gets this reason as
				// a comment line instead.
				string message = String.Format("Skipping content for {0}. Actual resource type: {1}, required resource type: {2}.", _path, _resourceType, resourceType);
				if (ConfigurationManager.ClientDebug)
				{
					string debugMessage = makeFileComment(message);
					response.Write(debugMessage);
				}
			}
		}

		public string Contents
		{
			get
			{
				if (!IsContentValid)
				{
					lock (_inUse)
					{
						if (!IsContentValid)
						{
							// Captured before generation, so a file changed during generation has
							// a later time and triggers regeneration at the next check.
							DateTime checkTime = DateTime.Now;
							ResolveAssembly();
							if (_serviceInterfaceType != null)
							{
								_contents = PreprocessContents(ProxyGenerator.GetClientProxyScript(_serviceInterfaceType, _path, false), ConfigurationManager.ClientDebug);
							}
							else
							{
								// An empty string counts as valid content, so a service without a
								// contract is not retried until the monitor sees a file change.
								_contents = "";
							}
							_lastCheckTime = Utils.getDateTimeToSeconds(checkTime);
						}
					}
				}
				return _contents;
			}
		}

		protected string PreprocessContents(string contents, bool debug)
		{
			// embedded syncs in services are not supported: replace sync callers with async ones
			contents = regexSync.Replace(contents, replacementSync);

			// process filters
			List<TextFilter> filterList = FilterManager.GetFilters(ResourceType.Script);

			if (filterList != null && filterList.Count > 0)
			{
				foreach (TextFilter filter in filterList)
				{
					// Only filters enabled as Always are applied, in list order, each receiving
					// the service path.
					if (filter.Enabled == TextFilterEnabled.Always)
					{
						contents = filter.Process(contents, _path);
					}
				}
			}

			if (debug)
			{
				// In debug mode the proxy is prefixed with a comment naming its .svc path.
				contents = makeFileComment(String.Format("SVC service proxy : {0}", _path)) + contents;
			}

			return contents;
		}

		private bool IsContentValid
		{
			get
			{
				// Null means never generated or invalidated by a file change.
				if (_contents == null) return false;
				// With monitoring off, content once generated is never checked against the files
				// again.
				if (ConfigurationManager.FileMonitorEnabled)
				{
					DateTime thisCheckTime = DateTime.Now;
					// With a 5-second frequency and a last check at 10:00:00, a call at 10:00:03
					// trusts the cache, while one at 10:00:06 compares file times.
					if (_lastCheckTime.Add(ConfigurationManager.FileMonitorFrequency) < thisCheckTime)
					{				// file monitor needed
						lock (_inUse)
						{
							if (_contents != null)
							{
								if (_lastCheckTime.Add(ConfigurationManager.FileMonitorFrequency) < thisCheckTime)
								{				// file monitor needed
									if (SvcFile.GetLastModifiedTime() > _lastCheckTime)
									{
										// Clearing _assemblyFile too makes ResolveAssembly read
										// the directive again, since it only runs while that field
										// is null.
										_contents = null;
										_assemblyFile = null;
										return false;
									}
									else if (_assemblyFile == null || _assemblyFile.GetLastModifiedTime() > _lastCheckTime)
									{	// service has been modified (and recompiled)
										// With no assembly file tracked, this branch regenerates
										// the content once per monitor interval.
										_contents = null;
										return false;
									}
									else
									{
										// Nothing changed, so only the check time moves forward
										// and the next file check waits a full interval.
										_lastCheckTime = Utils.getDateTimeToSeconds(thisCheckTime);
									}
								}
							}
							else
							{       // if _contents became null without locking
								return false;
							}
						}
					}
				}
				return true;
			}
		}

		/// <summary>
		/// Does nothing once an assembly file is tracked; it returns early with no result when
		/// there is no directive, no type, or no contract.
		/// </summary>
		private void ResolveAssembly()
		{
			if (_assemblyFile == null)
			{
				string contents = SvcFile.Contents;
				Match classMatch = regexClass.Match(contents);
				if (!classMatch.Success) return;        // i.e. it makes no sense to proceed; important: this is a case normal
				CaptureCollection classCaptures = classMatch.Groups[1].Captures;
				string className = classCaptures[0].Value;    // first match is what we need    
				Type ptype = null;

				Match assemblyMatch = regexAssembly.Match(contents);
				if (!assemblyMatch.Success)
				{ // assembly is not specified: search in all assemblies in AppDomain
					// With no Assembly directive, the first loaded assembly that defines the class
					// name is used.
					foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
					{
						ptype = a.GetType(className);
						if (ptype != null)
						{
							_assembly = a;
							break;
						}
					}
				}
				else
				{
					CaptureCollection assemblyCaptures = assemblyMatch.Groups[1].Captures;
					string assemblyName = assemblyCaptures[0].Value;   // first match is what we need  
					// An Assembly directive gives an assembly-qualified name such as "Ns.Service,
					// MyAssembly".
					ptype = Type.GetType(className + ", " + assemblyName);
					if (ptype != null)
					{
						_assembly = ptype.Assembly;
					}
				}

				if (ptype == null) return;            // i.e. it makes no sense to proceed

				// search for the proper service contract within given class
				foreach (Object o in ptype.GetCustomAttributes(false))
				{
					if (o is ServiceContractAttribute)
					{
						_serviceInterfaceType = ptype;
						break;
					}
				}

				if (_serviceInterfaceType == null)
				{
					foreach (Type i in ptype.GetInterfaces())
					{
						foreach (Object o in i.GetCustomAttributes(true))
						{
							if (o is ServiceContractAttribute)
							{
								_serviceInterfaceType = i;
								break;
							}
						}
						if (_serviceInterfaceType != null)
						{
							break;
						}
					}
				}
				if (_serviceInterfaceType == null)
				{
					return;
				}

				// update assembly monitoring
				if (_assembly != null)
				{
					// Only an assembly with a file location is monitored; one without a location
					// leaves the time based on the .svc file alone.
					string assemblyLocation = _assembly.Location;
					if (!String.IsNullOrEmpty(assemblyLocation))
					{
						string path = "file::" + assemblyLocation;
						_assemblyFile = CachedResourcesManager.GetResource(path, delegate { return new CachedFile(assemblyLocation); });
					}
				}
			}
		}

		private CachedFile SvcFile
		{
			get
			{
				// The resource is fetched outside the lock and stored under it; if two threads
				// race, only the first result is kept.
				if (!_svcFileAcquired)
				{
					CachedFile svcFileTemp = null;
					string svcPath = Utils.MapPath(_path);
					if (!String.IsNullOrEmpty(svcPath))
					{
						string path = "file::" + svcPath;
						svcFileTemp = (CachedFile)CachedResourcesManager.GetResource(path, delegate { return new CachedFile(svcPath); });
					}

					lock (_inUse)
					{
						if (!_svcFileAcquired)
						{
							_svcFile = svcFileTemp;
							_svcFileAcquired = true;
						}
					}
				}
				return _svcFile;
			}
		}

		private bool _svcFileAcquired = false;

		private CachedFile _svcFile;
	}
}
