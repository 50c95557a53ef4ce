/*
 * Serves one file's text to an HTTP response, keeping the UTF-8 contents in memory and rereading
 * them only when they are judged stale. When file monitoring is enabled, IsContentValid checks at
 * most once per FileMonitorFrequency whether the configuration or the file changed since the last
 * check, and clears the cached text if so; Contents then reloads it under a lock.
 * GetLastModifiedTime and WriteContents both apply a resource-type filter, and subclasses can
 * override PreprocessContents, makeFileComment and ContentType.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Web;

namespace Tridion.Web.UI.Core
{
	internal class CachedFile : ICachedResource
	{
		protected string _path;

		/// <summary>
		/// Static, so one lock serializes reloads and checks across every CachedFile instance;
		/// Monitor is reentrant, so IsContentValid taking it again while Contents holds it does not
		/// block.
		/// </summary>
		private static object _inUse = new object();

		private string _contents;

		private DateTime _lastModifiedTime = DateTime.MinValue;

		private DateTime _lastCheckTime = DateTime.MinValue;

		private CachedResourceType _resourceType;

		internal CachedFile(string path) : this(path, CachedResourceType.Any)
		{
		}

		internal CachedFile(string path, CachedResourceType resourceType)
		{
			_path = path;
			_resourceType = resourceType;
		}

		public override string ToString()
		{
			return _path + " (type: " + base.ToString() + ")";
		}

		/// <summary>
		/// The base returns an empty string, so debug skip notes write nothing unless a subclass
		/// overrides this.
		/// </summary>
		protected virtual string makeFileComment(string text)
		{
			return "";
		}


		#region ICachedResource Members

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
							// The start time is taken before the read, so a file changed during
							// the read has a newer date than _lastCheckTime and is reloaded at the
							// next check.
							DateTime start = DateTime.Now;
							_contents = PreprocessContents(File.ReadAllText(_path, Encoding.UTF8), ConfigurationManager.ClientDebug);
							_lastCheckTime = Utils.getDateTimeToSeconds(start);
						}
					}
				}
				return _contents;
			}
		}

		public virtual DateTime GetLastModifiedTime()
		{
			return GetLastModifiedTime(CachedResourceType.Any);
		}

		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType)
		{
			return GetLastModifiedTime(resourceType, (List<ICachedResource>)null);
		}

		public virtual DateTime GetLastModifiedTime(List<ICachedResource> checkedResources)
		{
			return GetLastModifiedTime(CachedResourceType.Any, checkedResources);
		}

		public virtual DateTime GetLastModifiedTime(CachedResourceType resourceType, List<ICachedResource> checkedResources)
		{
			// A match needs either side to be Any or the two types to be equal; a mismatch returns
			// DateTime.MinValue.
			if (_resourceType == CachedResourceType.Any || resourceType == CachedResourceType.Any || resourceType == _resourceType)
			{
				// While the cached text is valid, the stored date is returned without touching the
				// file.
				if (!IsContentValid)
				{
					DateTime currentCheckTime = DateTime.Now;
					if (_lastModifiedTime == DateTime.MinValue)
					{
						_lastModifiedTime = Utils.GetFileModificationDate(_path, false);
					}
					else
					{
						if (ConfigurationManager.FileMonitorEnabled && _lastCheckTime.Add(ConfigurationManager.FileMonitorFrequency) < currentCheckTime)
						{
							_lastModifiedTime = Utils.GetFileModificationDate(_path, false);
						}
					}
					_lastCheckTime = Utils.getDateTimeToSeconds(currentCheckTime);
				}
				return _lastModifiedTime;
			}
			else
			{
				return DateTime.MinValue;
			}
		}

		/// <summary>
		/// HttpUtilities.OutputWithHTTPCacheHeaders reads ContentType, so a resource served that
		/// way needs a subclass override.
		/// </summary>
		public virtual string ContentType
		{
			get
			{
				throw new NotSupportedException();
			}
		}


		public void WriteContents(HttpResponse response)
		{
			WriteContents(response, CachedResourceType.Any);
		}


		public void WriteContents(HttpResponse response, CachedResourceType resourceType)
		{
			WriteContents(response, resourceType, (List<ICachedResource>)null);
		}


		public void WriteContents(HttpResponse response, CachedResourceType resourceType, List<ICachedResource> writtenResources)
		{
			if (_resourceType == CachedResourceType.Any || resourceType == CachedResourceType.Any || resourceType == _resourceType)
			{
				response.Write(Contents);
			}
			else
			{
				if (ConfigurationManager.ClientDebug)
				{
					response.Write(makeFileComment(String.Format("{0} - skipping content. Actual resource type: {1}, required resource type: {2}.", _path, _resourceType, resourceType)));
				}
			}
		}

		#endregion

		protected virtual string PreprocessContents(string contents, bool debug)
		{
			return contents;
		}

		private bool IsContentValid
		{
			get
			{
				if (_contents == null)
					return false;
				if (ConfigurationManager.FileMonitorEnabled)
				{
					DateTime currentCheckTime = DateTime.Now;
					// Check only every so-many seconds
					if (_lastCheckTime.Add(ConfigurationManager.FileMonitorFrequency) < currentCheckTime)
					{
						// Avoid not cached while we're in the middle of it
						lock (_inUse)
						{
							// If we have a lock, we might still be waiting for another thread to finish
							// Might have become null while we were waiting
							if (_contents == null)
								return (false);
							// Example: with a 5-second frequency and a last check at 10:00:00, a
							// call at 10:00:06 rechecks, and a file dated 10:00:03 is newer, so
							// the text is cleared and reloaded.
							if (_lastCheckTime.Add(ConfigurationManager.FileMonitorFrequency) < currentCheckTime)
							{
								if (ConfigurationManager.LastModifiedTime > _lastCheckTime)
								{
									_contents = null;
								}
								else
								{
									_lastModifiedTime = Utils.GetFileModificationDate(_path, false);
									if (_lastModifiedTime > _lastCheckTime)
									{
										_contents = null;
									}
								}
								_lastCheckTime = Utils.getDateTimeToSeconds(currentCheckTime);
								// Might have become null after checking files
								if (String.IsNullOrEmpty(_contents))
									return (false);
							}
						}
					}
				}
				return true;
			}
		}
	}
}
