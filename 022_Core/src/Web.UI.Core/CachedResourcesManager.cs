using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Web;

namespace Tridion.Web.UI.Core
{
    /// <summary>
    /// Class to manage cached version of resources.
    /// </summary>
    public static class CachedResourcesManager
    {
        /// <summary>
        /// Factory that GetResource calls at most once per key, while holding the write lock, when
        /// no entry exists yet.
        /// </summary>
        internal delegate ICachedResource ResourceConstructor();
        private static Dictionary<string, ICachedResource> _resources = new Dictionary<string, ICachedResource>();

        private static ReaderWriterLockSlim rwl = new ReaderWriterLockSlim();
        public const string SYSTEM_CONFIGURATION_GROUP_NAME = "GARLETOR.System.Configuration";
        public const string SYSTEM_BASIC_CONFIGURATION_GROUP_NAME = "GARLETOR.System.BasicConfiguration";

        /// <summary>
        /// Computed once when the type is initialised; it follows the same escaped "L:" prefix
        /// scheme as GetXmlLanguageCookieName.
        /// </summary>
        public static string JsStringsLanguageCookieName = Uri.EscapeDataString("L:JS");

        /// <summary>
        /// If the resource doesn't exist the constructor function is called. If it exists 
        /// then the value from the cache is returned.
        /// </summary>
        /// <param name="key">The name of the cache entry</param>
        /// <param name="constructor">Function to run if the resource doesn't exist</param>
        /// <returns></returns>
        internal static ICachedResource GetResource(string key, ResourceConstructor constructor)
        {
            // Keys are lower-cased with the invariant culture, so "Foo" and "FOO" share one entry
            // and the result does not depend on the thread culture.
            key = key.ToLower(CultureInfo.InvariantCulture);
            // Only one thread can hold an upgradeable read lock at a time, and this is the only
            // mode this method takes, so GetResource calls run one after another.
            rwl.EnterUpgradeableReadLock();
            try
            {
                ICachedResource existingValue;
                // Does it exist as a cached resource...
                if (!_resources.TryGetValue(key, out existingValue))
                {
                    // lets lock for write access and double check for that resource
                    // so we can add it to be cached... 
                    rwl.EnterWriteLock();
                    try
                    {
                        // need to retry again since we don't have a lock live while grabbing the read and write
                        // lock and thus it might have been added in the mean time
                        if (!_resources.TryGetValue(key, out existingValue))
                        {
                            // The two system configuration groups are always built here, and the
                            // passed constructor is ignored for them.
                            if (String.Compare(key, "group-js::" + SYSTEM_CONFIGURATION_GROUP_NAME, true) == 0)
                            {
                                _resources[key] = existingValue = new CachedJsConfiguration();
                            }
                            else if (String.Compare(key, "group-js::" + SYSTEM_BASIC_CONFIGURATION_GROUP_NAME, true) == 0)
                            {
                                _resources[key] = existingValue = new CachedJsBasicConfiguration();
                            }
                            // proceed to create it since it doesn't already exist and we have the right now
                            // to be the creating thread...
                            else
                            {
                                // The constructor runs while the write lock is held, so it must
                                // not call GetResource itself; the lock is not recursive and would
                                // throw LockRecursionException. If it throws, nothing is stored
                                // and the exception propagates after both locks are released.
                                _resources[key] = existingValue = constructor();
                            }
                        }
                    }
                    finally
                    {
                        rwl.ExitWriteLock();
                    }
                }
                // A null returned by the constructor is stored as well, so later calls return null
                // without calling a constructor again.
                return existingValue;
            }
            finally
            {
                rwl.ExitUpgradeableReadLock();
            }
        }

        /// <summary>
        /// Gets the contextual XML language cookie which gives you the current effective language for a given control
        /// </summary>
        /// <param name="request">HTTP request for which you want to know the current language</param>
        /// <returns>Cookie name for the language to use</returns>
        internal static string GetXmlLanguageCookieName(HttpRequest request)
        {
            // Missing parameters become "" so the hashing below never sees null.
            string forView = request.Params["forView"] ?? "";
            string forControl = request.Params["forControl"] ?? "";
            // Joins the hex hashes of path, view and control with no separator, and then escapes
            // the result; e.g. hashes 1A2B, 3C and 4D give "L%3A1A2B3C4D" because ':' is escaped.
            return Uri.EscapeDataString(String.Format("L:{0}{1}{2}",
                                                    request.Path.GetHashCode().ToString("X"),
                                                    forView.GetHashCode().ToString("X"),
                                                    forControl.GetHashCode().ToString("X")));
        }

        /// <summary>
        /// Gets the contextual XSLT language cookie which gives you the current effective language for a given page
        /// </summary>
        /// <param name="request">HTTP request for which you want to know the current language</param>
        /// <returns>Cookie name for the language to use</returns>
        internal static string GetXsltLanguageCookieName(HttpRequest request)
        {
            // XSLT pages share the XML cookie name, so both follow the same language.
            return GetXmlLanguageCookieName(request);
        }

        /// <summary>
        /// Gets the name of the JavaScript resource which contains the strings
        /// for the current language
        /// </summary>
        internal static string JsStringsResourceName
        {
            get
            {
                // Keyed on the UI culture LCID, e.g. "strings::1033" for an en-US UI thread, so
                // each language gets its own cached strings resource.
                return string.Format("strings::{0}", Thread.CurrentThread.CurrentUICulture.LCID);
            }
        }
        /// <summary>
        /// Gets the fully qualified resource name for the current request
        /// </summary>
        /// <param name="request">HttpRequest object of the current web request</param>
        /// <returns></returns>
        internal static string GetXmlResourceName(HttpRequest request)
        {
            // The name combines the UI culture, the physical file and both query parameters, so
            // each combination is cached separately; with no parameters it ends in "?v=&c=".
            string lcid = Thread.CurrentThread.CurrentUICulture.LCID.ToString();
            var mappedServerPath = Utils.MapPath(request.Path);
            var forView = request.Params["forView"] ?? "";
            var forControl = request.Params["forControl"] ?? "";
            return string.Format(@"file-{0}::{1}?v={2}&c={3}",
                       lcid,
                       mappedServerPath,
                       forView,
                       forControl);
        }
        /// <summary>
        /// Gets the fully qualified resource name for the current request
        /// </summary>
        /// <param name="request">HttpRequest object of the current web request</param>
        /// <returns></returns>
        internal static string GetXsltResourceName(HttpRequest request)
        {
            return GetXmlResourceName(request);
        }
    }
}
