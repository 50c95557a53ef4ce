/*
 * Gives typed access to the core's localized UI strings. Each static property looks up its own key
 * by name in one shared ResourceManager, passing the Culture property along. The manager is
 * created on first use and kept in a static field for all later lookups.
 */
using System.Globalization;
using System.Resources;

namespace Tridion.Web.UI.Core.Resources
{
	/// <summary>
	/// The Web UI core's own strings (Tridion_Web_Core_Strings.resx, embedded as Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings).
	/// </summary>
	public class Tridion_Web_Core_Strings
	{
		/// <summary>
		/// Stays null until the ResourceManager getter first runs, then holds the one manager for
		/// the life of the application domain.
		/// </summary>
		private static ResourceManager _resourceManager;

		public static ResourceManager ResourceManager
		{
			get
			{
				// Every string property below goes through this check, so the manager is built on
				// the first read of any of them and reused afterwards.
				if (_resourceManager == null)
				{
					// The base name must equal the embedded resource name of the .resx in this
					// assembly; if it does not, GetString throws MissingManifestResourceException.
					_resourceManager = new ResourceManager("Tridion.Web.UI.Core.Resources.Tridion_Web_Core_Strings", typeof(Tridion_Web_Core_Strings).Assembly);
				}
				return _resourceManager;
			}
		}

		/// <summary>
		/// Left null, GetString uses the calling thread's current UI culture; once set, it forces
		/// one culture for every string read through this class, on all threads, since it is
		/// static.
		/// </summary>
		public static CultureInfo Culture { get; set; }

		public static string Back
		{
			// Each property looks its value up on every read rather than keeping the string, so a
			// change of Culture or of the thread's UI culture shows on the next read.
			get { return ResourceManager.GetString("Back", Culture); }
		}

		public static string BrowserRecommendations
		{
			get { return ResourceManager.GetString("BrowserRecommendations", Culture); }
		}

		public static string Clear
		{
			get { return ResourceManager.GetString("Clear", Culture); }
		}

		/// <summary>
		/// The value is returned exactly as stored in the resource; this class does no formatting
		/// of it.
		/// </summary>
		public static string ConfigurationCommandSetNotFoundError
		{
			get { return ResourceManager.GetString("ConfigurationCommandSetNotFoundError", Culture); }
		}

		public static string ConfigurationGroupHasDependencyOnSelf
		{
			get { return ResourceManager.GetString("ConfigurationGroupHasDependencyOnSelf", Culture); }
		}

		public static string ConfigurationGroupNotFoundError
		{
			get { return ResourceManager.GetString("ConfigurationGroupNotFoundError", Culture); }
		}

		public static string ContinueAnyway
		{
			get { return ResourceManager.GetString("ContinueAnyway", Culture); }
		}

		public static string CouldNotAddToCacheException
		{
			get { return ResourceManager.GetString("CouldNotAddToCacheException", Culture); }
		}

		public static string CouldNotCheckCacheException
		{
			get { return ResourceManager.GetString("CouldNotCheckCacheException", Culture); }
		}

		public static string CouldNotGetFileFromCacheException
		{
			get { return ResourceManager.GetString("CouldNotGetFileFromCacheException", Culture); }
		}

		public static string Displaying
		{
			get { return ResourceManager.GetString("Displaying", Culture); }
		}

		public static string Environment
		{
			get { return ResourceManager.GetString("Environment", Culture); }
		}

		public static string FirstPage
		{
			get { return ResourceManager.GetString("FirstPage", Culture); }
		}

		/// <summary>
		/// Returned as one string; any splitting of it into names is up to the caller.
		/// </summary>
		public static string ItemTypeNames
		{
			get { return ResourceManager.GetString("ItemTypeNames", Culture); }
		}

		public static string LastPage
		{
			get { return ResourceManager.GetString("LastPage", Culture); }
		}

		public static string ListView
		{
			get { return ResourceManager.GetString("ListView", Culture); }
		}

		public static string NextPage
		{
			get { return ResourceManager.GetString("NextPage", Culture); }
		}

		public static string None
		{
			get { return ResourceManager.GetString("None", Culture); }
		}

		public static string NotSupportedBrowser
		{
			get { return ResourceManager.GetString("NotSupportedBrowser", Culture); }
		}

		public static string NotSupportedBrowserExtended
		{
			get { return ResourceManager.GetString("NotSupportedBrowserExtended", Culture); }
		}

		public static string Now
		{
			get { return ResourceManager.GetString("Now", Culture); }
		}

		public static string Of
		{
			get { return ResourceManager.GetString("Of", Culture); }
		}

		public static string PreviousPage
		{
			get { return ResourceManager.GetString("PreviousPage", Culture); }
		}

		public static string Refresh
		{
			get { return ResourceManager.GetString("Refresh", Culture); }
		}

		public static string SelectDate
		{
			get { return ResourceManager.GetString("SelectDate", Culture); }
		}

		public static string ServerTime
		{
			get { return ResourceManager.GetString("ServerTime", Culture); }
		}

		public static string ThumbnailsView
		{
			get { return ResourceManager.GetString("ThumbnailsView", Culture); }
		}

		public static string Time
		{
			get { return ResourceManager.GetString("Time", Culture); }
		}

		public static string Today
		{
			get { return ResourceManager.GetString("Today", Culture); }
		}

		public static string View
		{
			// A key missing from the resource makes GetString return null, so callers get null
			// here rather than an exception.
			get { return ResourceManager.GetString("View", Culture); }
		}
	}
}
