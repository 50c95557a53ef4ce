using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Core.Resources;
using Xml = System.Xml;

namespace Tridion.Web.UI.Core
{
    /// <summary>
    /// Handles the configuration file functionality
    /// </summary>
    public static class ConfigurationManager
    {
        static object _inUse = new object();
        static Exception _delayedException = null;
        internal static XmlSchemaSet ConfigurationSchemas = null;
        static XmlNamespaceManager _namespaceManager = null;
        static ConfigurationState _cache = null;
        static Editors _editors;
        static Models _models;

        #region Constructor
        /// <summary>
        /// A failure here is kept in _delayedException and thrown by the first GetCachedState call.
        /// Only that first caller sees it, because it is cleared before the throw.
        /// </summary>
        static ConfigurationManager()
        {
            try
            {
                // create our namespace manager
                _namespaceManager = new XmlNamespaceManager(new NameTable());
                // NOTE: namespaces should reflect those found in Tridion.Web.UI.Core.Resources.Schemas
                _namespaceManager.AddNamespace("cfg", "http://www.sdltridion.com/2009/GUI/Configuration");
                // These prefixes must match the ones used in every XPath in this class and in
                // ConfigurationState; an XPath with an undeclared prefix throws XPathException.
                _namespaceManager.AddNamespace("ext", "http://www.sdltridion.com/2009/GUI/extensions");
                _namespaceManager.AddNamespace("cmenu", "http://www.sdltridion.com/2009/GUI/extensions/ContextMenu");
                _namespaceManager.AddNamespace("list", "http://www.sdltridion.com/2009/GUI/extensions/List");
                _namespaceManager.AddNamespace("tree", "http://www.sdltridion.com/2009/GUI/extensions/Tree");
                _namespaceManager.AddNamespace("edt", "http://www.sdltridion.com/2009/GUI/Configuration/Merge");

                // create our schema set to be used when reading each configuration file
                ConfigurationSchemas = new XmlSchemaSet();
                // add our schema files
                loadSchemaIntoSchemaSet(ConfigurationSchemas, Resources.Schemas.Configuration);
                // The schema set must be complete before any ConfigurationState is built, because
                // ReadMergedXml validates every merged file against it.
                loadSchemaIntoSchemaSet(ConfigurationSchemas, Resources.Schemas.ConfigurationMerge);
                // add our schema extensions...
                loadSchemaIntoSchemaSet(ConfigurationSchemas, Resources.Schemas.ContextMenuExtension);
                loadSchemaIntoSchemaSet(ConfigurationSchemas, Resources.Schemas.Extensions);
                loadSchemaIntoSchemaSet(ConfigurationSchemas, Resources.Schemas.ListExtension);
                loadSchemaIntoSchemaSet(ConfigurationSchemas, Resources.Schemas.TreeExtension);

                // initialize editors
                _editors = new Editors();
                _models = new Models();
                Pipeline pipeline = new Pipeline();
            }
            catch (Exception ex)
            {
                // store an exception thrown but do not throw it here as this causes issues with other libraries that use 
                // this config file before it can be initialized correctly
                _delayedException = ex;
            }
        }
        #endregion

        #region Public Properties
        public static Models Models { get { return _models; } }
        public static Editors Editors { get { return _editors; } }

        /// <summary>
        /// Gets the root path.
        /// </summary>
        /// <value>The root path.</value>
        public static string RootPath
        {
            // Computed once for each ConfigurationState; after a reload a new state starts with a
            // null RootPath and computes it again.
            get
            {
                // get the cache entry
                ConfigurationState entry = GetCachedState();

                if (entry.RootPath == null)
                {
                    // Wrapped in "/" on both sides through CombineUrls; two threads may both
                    // compute it, with the same result.
                    string path = Utils.CombineUrls(Utils.CombineUrls("/", GetTextValue("/cfg:Configuration/cfg:paths/cfg:Tridion.RootPath")), "/");
                    entry.RootPath = path;
                }

                return entry.RootPath;
            }
        }

        /// <summary>
        /// Gets the core path.
        /// </summary>
        /// <value>The core path.</value>
        public static string CorePath
        {
            get
            {
                // get the cache entry
                ConfigurationState entry = GetCachedState();

                if (entry.CorePath == null)
                {
                    // Built on RootPath, so the core path is always relative to the application
                    // root.
                    string path = Utils.CombineUrls(Utils.CombineUrls(RootPath, GetTextValue("/cfg:Configuration/cfg:paths/cfg:Tridion.CorePath")), "/");
                    entry.CorePath = path;
                }

                return entry.CorePath;
            }
        }

        /// <summary>
        /// Gets the server version from the configuration file.
        /// </summary>
        public static string Version
        {
            get
            {
                return GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:server/@version");
            }
        }

        /// <summary>
        /// Gets the server modification from the configuration file.
        /// </summary>
        public static string Modification
        {
            get
            {
                return GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:server/@modification");
            }
        }

        /// <summary>
        /// Gets the support email address from  the configuration file.
        /// </summary>
        public static string SupportEmail
        {
            get
            {
                return GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:server/cfg:supportinfo/@email");
            }
        }

        /// <summary>
        /// Gets the absolute path to the preview directory. Previews direcotry may contain files 
        /// for use by the preview virtual folder.
        /// </summary>
        public static string PreviewDirectory
        {
            get
            {
                string directory = GetTextValue("/cfg:Configuration/cfg:paths/cfg:Tridion.PreviewDirectory");
                // A leading "/" marks an application-absolute path, and anything else is taken
                // relative to RootPath. The element must exist, because a null value throws at
                // StartsWith.
                return Utils.CombineUrls(directory.StartsWith("/") ? directory : Utils.CombineUrls(RootPath, directory), "/");
            }
        }

        /// <summary>
        /// Gets th name of the upload directory. Upload directory may contain files 
        /// for use by the uploader.
        /// </summary>
        public static string UploadDirectory
        {
            get
            {
                return GetTextValue("/cfg:Configuration/cfg:paths/cfg:Tridion.UploadDirectory");
            }
        }

        /// <summary>
        /// Gets the absolute path to the thumbnail directory. Thumbnail direcotry may contain files 
        /// for use by the image folder.
        /// </summary>
        public static string ThumbnailDirectory
        {
            get
            {
                return Utils.CombineUrls(Utils.CombineUrls(RootPath, GetTextValue("/cfg:Configuration/cfg:paths/cfg:Tridion.ThumbnailDirectory")), "/");
            }
        }

        /// <summary>
        /// Gets the absolute path to the cache direcotry. Cache directory should be 
        /// a filesystem path for modules to store cache data in.
        /// </summary>
        public static string CacheDirectory
        {
            get
            {
                string directory = GetTextValue("/cfg:Configuration/cfg:paths/cfg:Tridion.CacheDirectory");
                // This is the opposite of PreviewDirectory: a leading "/" is combined with
                // RootPath, and anything else, such as a file system path, is returned unchanged.
                // The element must exist.
                if (directory.StartsWith("/"))
                {
                    return Utils.CombineUrls(RootPath, directory);
                }
                else
                {
                    return directory;
                }
            }
        }

        /// <summary>
        /// Gets the debug setting of the client.
        /// 
        /// e.g. true or false
        /// 
        /// If this setting is true core modules should display debug controls, otherwise not.
        /// </summary>
        public static bool ClientDebug
        {
            get
            {
                bool clientDebug;
                // May or may not exist, don't throw an error, just assume false.
                bool.TryParse(GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:client/@debug"), out clientDebug);
                return clientDebug;
            }
        }

        /// <summary>
        /// Gets the debug setting of the server.
        /// 
        /// e.g. true or false
        /// 
        /// If this setting is true core modules should display debug controls, otherwise not.
        /// This setting is only available for certain services (like ContextMenuService).
        /// </summary>
        public static bool ServerDebug
        {
            get
            {
                bool serverDebug;
                // May or may not exist, don't throw an error, just assume false.
                bool.TryParse(GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:server/@debug"), out serverDebug);
                return serverDebug;
            }
        }

        /// <summary>
        /// Get the cache duration of file results that are delivered over HTTP.
        /// 
        /// e.g. if this value was P1D it would result files being valid remotely and locally for 1 day.
        /// 
        /// This means that when a file is downloaded from a service model end point it won't be 
        /// re-query the service for 24 hours and use a locally cached file instead.
        /// </summary>
        public static TimeSpan HttpCacheDuration
        {
            get
            {
                // Expects an xsd:duration, e.g. "P1D" gives one day and "PT30M" gives 30 minutes.
                return System.Runtime.Remoting.Metadata.W3cXsd2001.SoapDuration.Parse(GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:client/cfg:cache/@httpexpireduration"));
            }
        }
        #endregion

        #region Internal Properties
        /// <summary>
        /// Gets the configuration document itself.
        /// </summary>
        internal static XmlDocument ConfigurationXml
        {
            get
            {
                ConfigurationState entry = GetCachedState();

                return entry.ConfigurationXml;
            }
        }

        /// <summary>
        /// Gets the namaspace manager to be used with all Xml document reading.
        /// </summary>
        internal static XmlNamespaceManager NamespaceManager
        {
            get { return _namespaceManager; }
        }

        /// <summary>
        /// Gets the physical path of configuration file path.
        /// </summary>
        internal static string ConfigFilePath
        {
            get
            {
                // A relative setting is resolved against the application base directory; a rooted
                // setting replaces it, as Path.Combine does. A missing setting makes Path.Combine
                // throw ArgumentNullException.
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigFileName);
            }
        }

        /// <summary>
        /// Determines the maximum amount of time between checked for any file changes after having read it.
        /// </summary>
        internal static TimeSpan FileMonitorFrequency { get { return GetCachedState().FileMonitorFrequency; } }

        /// <summary>
        /// If true then the configuration is carefully watched for any file changes after reading it.
        /// </summary>
        internal static bool FileMonitorEnabled { get { return GetCachedState().FileMonitorEnabled; } }

        internal static string ApplicationPath
        {
            get
            {
                // Outside a request there is no context, so this falls back to a file system
                // directory rather than a virtual path.
                if (System.Web.HttpContext.Current != null)
                {
                    return System.Web.HttpContext.Current.Request.ApplicationPath;
                }
                else
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
            }
        }

        /// <summary>
        /// Gets the last modified date and time of the this configuration including all the merged files.
        /// </summary>
        internal static DateTime LastModifiedTime
        {
            get { return GetCachedState().LastModifiedTime; }
        }

        /// <summary>
        /// Gets the currently default editor name as configured in the config file.
        /// </summary>
        internal static string DefaultEditor
        {
            get
            {
                // Yields the default attribute only when it names an existing editor element;
                // otherwise it returns null.
                return GetTextValue("/cfg:Configuration/cfg:editors[@default = cfg:editor/@name]/@default");
            }
        }

        internal static string CsrfTokenCookieName
        {
            get
            {
                string cookieName = GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:client/cfg:csrf/@tokencookiename");
                // A missing or empty attribute falls back to the built-in name; the header below
                // uses the same default string.
                if (!string.IsNullOrEmpty(cookieName))
                {
                    return cookieName;
                }
                else
                {
                    // Default value
                    return "X-GARLETOR-Tridion-Token";
                }
            }
        }

        internal static string CsrfTokenHeaderName
        {
            get
            {
                // CSRF token header
                string headerName = GetTextValue("/cfg:Configuration/cfg:servicemodel/cfg:client/cfg:csrf/@tokenheadername");
                if (!string.IsNullOrEmpty(headerName))
                {
                    return headerName;
                }
                else
                {
                    // Default value
                    return "X-GARLETOR-Tridion-Token";
                }
            }
        }
        #endregion

        #region Public Methods

        public static string GetEditorThemeUrl(string editor)
        {
            // The theme path is appended to the editor URL, with a trailing slash added.
            return Utils.CombineUrls(Utils.CombineUrls(GetEditorUrl(editor), GetEditorTextValue(editor, "edt:Configuration/edt:settings/edt:theme/edt:path")), "/");
        }

        #endregion

        #region Internal Methods
        internal static XmlNodeList GetXmlNodeList(string xpath)
        {
            // Node lists are not cached, unlike single nodes and text values, so each call
            // evaluates the XPath again.
            return GetCachedState().ConfigurationXml.SelectNodes(xpath, _namespaceManager);
        }

        /// <summary>
        /// Gets the XmlNode that is defined by an XPath statement.
        /// This uses the indexed list of XmlNodes to retrieve/execute XPath statements.
        /// </summary>
        /// <param name="xpath">Node/XPath to select</param>
        /// <returns>XmlNode</returns>
        internal static XmlNode GetXmlNode(string xpath)
        {
            // get the cache entry
            ConfigurationState cache = GetCachedState();

            // read first quick
            XmlNode value;
            // The cache belongs to the current ConfigurationState, so a reload drops it. Null
            // results are cached too, so a missing node is not searched for again. The returned
            // node is part of the shared document.
            cache.XmlNodeLock.EnterUpgradeableReadLock();
            try
            {
                // resource exists
                if (!cache.XmlNodeQueries.TryGetValue(xpath, out value))
                {
                    // write with lock to prevent multiple executes of the same query
                    cache.XmlNodeLock.EnterWriteLock();
                    try
                    {
                        // need to retry again since we don't have a lock live while grabbing the read and write
                        // lock and thus it might have been added in the mean time
                        if (!cache.XmlNodeQueries.TryGetValue(xpath, out value))
                        {
                            // resource doesn't exist yet so lets create it
                            cache.XmlNodeQueries[xpath] = value = cache.ConfigurationXml.SelectSingleNode(xpath, _namespaceManager);
                        }
                    }
                    finally
                    {
                        cache.XmlNodeLock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                cache.XmlNodeLock.ExitUpgradeableReadLock();
            }
            return value;
        }

        /// <summary>
        /// Gets the inner value of the Xml element that is defined by an XPath statement.
        /// This uses the indexed list of values to retrieve/execute XPath statements.
        /// </summary>
        /// <param name="xpath">Node/XPath to select</param>
        /// <returns>string</returns>
        internal static string GetTextValue(string xpath)
        {
            // get the cache entry
            ConfigurationState cache = GetCachedState();

            // read first quick
            string value;
            // As in GetXmlNode, lookups take the upgradeable lock, so calls run one at a time, and
            // a reload starts with an empty cache.
            cache.ValueLock.EnterUpgradeableReadLock();
            try
            {
                // resource exists
                if (!cache.ValueQueries.TryGetValue(xpath, out value))
                {
                    // write with lock to prevent multiple executes of the same query
                    cache.ValueLock.EnterWriteLock();
                    try
                    {
                        // need to retry again since we don't have a lock live while grabbing the read and write
                        // lock and thus it might have been added in the mean time
                        if (!cache.ValueQueries.TryGetValue(xpath, out value))
                        {
                            // resource doesn't exist yet so lets create it
                            XmlNode element = cache.ConfigurationXml.SelectSingleNode(xpath, _namespaceManager);

                            // store the trimmed value if the node exists, otherwise store null in our queries cache
                            cache.ValueQueries[xpath] = value = (element != null) ? element.InnerText.Trim() : null;
                        }
                    }
                    finally
                    {
                        cache.ValueLock.ExitWriteLock();
                    }
                }
            }
            finally
            {
                cache.ValueLock.ExitUpgradeableReadLock();
            }
            return value;
        }
        internal static string GetEditorTextValue(string editor, string xpath)
        {
            // The editor name is placed inside double quotes without escaping, so it must not
            // contain a double quote.
            return GetTextValue(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name=\"{0}\"]/{1}", editor, xpath));
        }
        internal static XmlNode GetEditorXmlNode(string editor, string xpath)
        {
            return GetXmlNode(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name=\"{0}\"]/{1}", editor, xpath));
        }
        internal static XmlNodeList GetEditorXmlNodeList(string editor, string xpath)
        {
            return GetXmlNodeList(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name=\"{0}\"]/{1}", editor, xpath));
        }
        internal static XmlNodeList GetEditorExtensionsXmlNodeList(string editor, string xpath)
        {
            // Selects extensions that other editors declare with this editor as their target;
            // @name!= leaves out the editor's own definition.
            return GetXmlNodeList(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name!=\"{0}\"]/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\"]/{1}", editor, xpath));
        }
        internal static XmlNode GetEditorExtensionsXmlNode(string editor, string xpath)
        {
            return GetXmlNode(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name!=\"{0}\"]/edt:Configuration/edt:extensions/ext:editorextensions/ext:editorextension[@target=\"{0}\"]/{1}", editor, xpath));
        }
        internal static string GetEditorCustomTextValue(string editor, string xpath)
        {
            // A relative path is joined with "/", e.g. "a/b" becomes
            // ".../edt:customconfiguration/a/b"; null or "" selects the customconfiguration
            // element itself.
            if (!String.IsNullOrEmpty(xpath) && !xpath.StartsWith("/"))
            {
                xpath = "/" + xpath;
            }
            return GetTextValue(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name=\"{0}\"]/edt:Configuration/edt:settings/edt:customconfiguration{1}", editor, xpath ?? ""));
        }
        internal static XmlNode GetEditorCustomXmlNode(string editor, string xpath)
        {
            if (!String.IsNullOrEmpty(xpath) && !xpath.StartsWith("/"))
            {
                xpath = "/" + xpath;
            }
            return GetXmlNode(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name=\"{0}\"]/edt:Configuration/edt:settings/edt:customconfiguration{1}", editor, xpath ?? ""));
        }
        internal static XmlNodeList GetEditorCustomXmlNodeList(string editor, string xpath)
        {
            if (!String.IsNullOrEmpty(xpath) && !xpath.StartsWith("/"))
            {
                xpath = "/" + xpath;
            }
            return GetXmlNodeList(String.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name=\"{0}\"]/edt:Configuration/edt:settings/edt:customconfiguration{1}", editor, xpath ?? ""));
        }
        internal static bool EditorExists(string editor)
        {
            // An editor exists when an element with that name is present; the lookup is cached
            // like any other node.
            return GetXmlNode(string.Format("/cfg:Configuration/cfg:editors/cfg:editor[@name=\"{0}\"]", editor)) != null;
        }

        internal static string GetEditorUrl(string editor)
        {
            return Utils.CombineUrls(Utils.CombineUrls(Utils.CombineUrls(RootPath, "Editors"), GetEditorTextValue(editor, "cfg:vdir")), "/");
        }

        internal static string GetModelTextValue(string model, string xpath)
        {
            return GetTextValue(String.Format("/cfg:Configuration/cfg:models/cfg:model[@name=\"{0}\"]/{1}", model, xpath));
        }
        internal static XmlNode GetModelXmlNode(string model, string xpath)
        {
            return GetXmlNode(String.Format("/cfg:Configuration/cfg:models/cfg:model[@name=\"{0}\"]/{1}", model, xpath));
        }
        internal static XmlNodeList GetModelXmlNodeList(string model, string xpath)
        {
            return GetXmlNodeList(String.Format("/cfg:Configuration/cfg:models/cfg:model[@name=\"{0}\"]/{1}", model, xpath));
        }
        internal static string GetModelCustomTextValue(string model, string xpath)
        {
            if (!String.IsNullOrEmpty(xpath) && !xpath.StartsWith("/"))
            {
                xpath = "/" + xpath;
            }
            return GetTextValue(String.Format("/cfg:Configuration/cfg:models/cfg:model[@name=\"{0}\"]/edt:Configuration/edt:settings/edt:customconfiguration{1}", model, xpath ?? ""));
        }
        internal static XmlNode GetModelCustomXmlNode(string model, string xpath)
        {
            if (!String.IsNullOrEmpty(xpath) && !xpath.StartsWith("/"))
            {
                xpath = "/" + xpath;
            }
            return GetXmlNode(String.Format("/cfg:Configuration/cfg:models/cfg:model[@name=\"{0}\"]/edt:Configuration/edt:settings/edt:customconfiguration{1}", model, xpath ?? ""));
        }
        internal static XmlNodeList GetModelCustomXmlNodeList(string model, string xpath)
        {
            if (!String.IsNullOrEmpty(xpath) && !xpath.StartsWith("/"))
            {
                xpath = "/" + xpath;
            }
            return GetXmlNodeList(String.Format("/cfg:Configuration/cfg:models/cfg:model[@name=\"{0}\"]/edt:Configuration/edt:settings/edt:customconfiguration{1}", model, xpath ?? ""));
        }
        internal static bool ModelExists(string model)
        {
            return GetXmlNode(string.Format("/cfg:Configuration/cfg:models/cfg:model[@name=\"{0}\"]", model)) != null;
        }

        internal static string GetModelUrl(string model)
        {
            return Utils.CombineUrls(Utils.CombineUrls(Utils.CombineUrls(RootPath, "Models"), GetModelTextValue(model, "cfg:vdir")), "/");
        }
        #endregion

        #region Private Methods
        static ConfigurationState GetCachedState()
        {
            // The stored constructor failure is thrown once and cleared first, so later calls go
            // on to build the state.
            if (_delayedException != null)
            {
                Exception ex = _delayedException;
                _delayedException = null;
                throw ex;
            }

            // if the cache isn't valid
            if (!IsCacheValid(_cache))
            {
                // get the lock
                bool lockTaken = false;
                try
                {
                    Monitor.Enter(_inUse, ref lockTaken);
                    // double check
                    if (!IsCacheValid(_cache))
                    {
                        // If loading throws, _cache keeps the old state, which is null or invalid,
                        // and the next call tries again.
                        _cache = new ConfigurationState(ConfigFilePath);
                    }
                }
                finally
                {
                    if (lockTaken)
                        Monitor.Exit(_inUse);
                }
            }
            return _cache;
        }

        /// <summary>
        /// Determines whether the specified cache is vaild.
        /// </summary>
        /// <param name="cache">The cache.</param>
        /// <returns>
        /// 	<c>true</c> if the specified cache is valid; otherwise, <c>false</c>.
        /// </returns>
        static bool IsCacheValid(ConfigurationState cache)
        {
            // Null means no configuration has been loaded yet.
            return cache != null && cache.IsValid;
        }

        static void loadSchemaIntoSchemaSet(XmlSchemaSet collection, string schemaString)
        {
            byte[] schemaBytes = Encoding.Default.GetBytes(schemaString);

            // load the schema using an XML reader and stream the schema into the schema
            using (MemoryStream ms = new MemoryStream(schemaBytes))
            using (Xml.XmlReader reader = Xml.XmlReader.Create(ms))
            {
                // With no validation handler, schema errors throw; in the static constructor they
                // are caught and delayed.
                var schema = XmlSchema.Read(reader, null);
                collection.Add(schema);
            }
        }
        #endregion

        #region Private Properties
        static bool IsConfigFileValid
        {
            get
            {
                if (String.IsNullOrEmpty(ConfigFileName))
                {
                    return false;
                }

                if (!File.Exists(ConfigFilePath))
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Gets the configuration file name from the application settings.
        /// </summary>
        static string ConfigFileName
        {
            get
            {
                // Null when the app setting is absent.
                string filename = System.Configuration.ConfigurationManager.AppSettings["Tridion.Configuration"];
                return filename;
            }
        }
        #endregion
    }
}
