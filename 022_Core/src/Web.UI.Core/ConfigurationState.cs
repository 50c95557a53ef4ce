using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.Schema;
using System.Configuration;
using System.Xml.XPath;
using Tridion.Web.UI.Core.Extensibility;
using Ude;

namespace Tridion.Web.UI.Core
{
    /// <summary>
    /// Handles the Configuration cache
    /// </summary>
    class ConfigurationState
    {
        #region Private Fields

        /// <summary>
        /// The last times the root file and all merged files were compared with their modification
        /// dates.
        /// </summary>
        DateTime _rootConfigLastCheckTime, _fullConfigLastCheckTime;
        /// <summary>
        /// Once set, this is never cleared; GetCachedState then builds a new state.
        /// </summary>
        bool _invalid;
        #endregion

        #region Constructor

        public ConfigurationState(string configurationFilePath)
        {
            // NOTE: the null values set in this cache are used in a return check for the simple values getter method
            // if this changes we need to check that logic and make sure that if the value was blank it will be equal to ""
            // and not null as then we return a "" and never calculate it!

            // save the time we last checked this state (to improve performance)
            DateTime now = DateTime.Now;
            // Both checks start at construction, so only files changed after this moment
            // invalidate the state.
            _rootConfigLastCheckTime = _fullConfigLastCheckTime = Utils.getDateTimeToSeconds(now);

            // set the last modified to the minimum date
            LastModifiedTime = DateTime.MinValue;

            // Find and load the configuration xml file, resolving any includes recursively
            try
            {
                using (StringWriter sw = new StringWriter())
                using (XmlTextWriter xWriter = new XmlTextWriter(sw))
                {
                    // All included files are written into one text stream, so ConfigurationXml
                    // holds the whole merged tree.
                    ReadMergedXml(xWriter, configurationFilePath);
                    sw.Flush();
                    // LoadXml does not validate; each file was already validated while it was
                    // read.
                    ConfigurationXml.LoadXml(sw.ToString());
                }
            }
            catch (Exception)
            {
                // any failure loading configuration is a serious application error
                throw;
            }

            // Reading NamespaceManager runs ConfigurationManager's static constructor first, so
            // the prefixes exist.
            XmlNode fmNode = ConfigurationXml.SelectSingleNode("/cfg:Configuration/cfg:servicemodel/cfg:server/cfg:filemonitor/@enabled", ConfigurationManager.NamespaceManager);
            if (fmNode != null)
            {
                // Only the exact strings "1" and "true" enable monitoring, so "True" disables it;
                // a missing attribute enables it.
                switch (fmNode.InnerText)
                {
                    case "1":
                    case "true":
                        _fileMonitorEnabled = true;
                        break;
                    default:
                        _fileMonitorEnabled = false;
                        break;
                }
            }
            else
            {
                _fileMonitorEnabled = true;
            }
            // When monitoring is disabled, the frequency stays TimeSpan.MaxValue and only the root
            // file is checked.
            if (_fileMonitorEnabled)
            {
                XmlNode fmtNode = ConfigurationXml.SelectSingleNode("/cfg:Configuration/cfg:servicemodel/cfg:server/cfg:filemonitor/@frequency", ConfigurationManager.NamespaceManager);
                if (fmtNode != null)
                {
                    // An xsd:duration, e.g. "PT10S" gives 10 seconds; anything under one second is
                    // raised to one second, and the default is 5 seconds.
                    _fileMonitorFrequency = System.Runtime.Remoting.Metadata.W3cXsd2001.SoapDuration.Parse(fmtNode.InnerText);
                    if (_fileMonitorFrequency.TotalSeconds < 1)
                    {
                        _fileMonitorFrequency = new TimeSpan(0, 0, 1);
                    }
                }
                else
                {
                    _fileMonitorFrequency = new TimeSpan(0, 0, 5);
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Determines whether this cache entry is valid (i.e. it is not null and has not expired).
        /// </summary>
        public bool IsValid
        {
            get
            {
                if (_invalid)
                {
                    return false;
                }

                DateTime now = DateTime.Now;
                // The root file is checked at most once every 5 seconds, whether or not monitoring
                // is on; the fast path takes no lock.
                if (_rootConfigLastCheckTime.AddSeconds(5) < now)
                {
                    // get the lock
                    bool lockTaken = false;
                    try
                    {
                        // _inUse is static, so these checks are serialized across all
                        // ConfigurationState instances.
                        Monitor.Enter(_inUse, ref lockTaken);
                        // Checked again under the lock, since another thread may have invalidated
                        // or refreshed the state in the meantime.
                        if (_invalid)
                        {
                            return false;
                        }
                        if (_rootConfigLastCheckTime.AddSeconds(5) < now)
                        {
                            if (Utils.GetFileModificationDate(ConfigurationManager.ConfigFilePath, false) > _rootConfigLastCheckTime)
                            {
                                _invalid = true;
                                return false;
                            }
                            _rootConfigLastCheckTime = Utils.getDateTimeToSeconds(now);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(_inUse);
                    }
                }

                // _fileMonitorEnabled must be tested first: adding TimeSpan.MaxValue to a date
                // throws ArgumentOutOfRangeException.
                if (_fileMonitorEnabled && _fullConfigLastCheckTime.Add(_fileMonitorFrequency) < now)
                {
                    // get the lock
                    bool lockTaken = false;
                    try
                    {
                        Monitor.Enter(_inUse, ref lockTaken);
                        if (_invalid)
                        {
                            return false;
                        }
                        if (_fullConfigLastCheckTime.Add(_fileMonitorFrequency) < now)
                        {
                            // Need to check all files...
                            foreach (string file in ConfigurationFiles.Keys)
                            {
                                if (Utils.GetFileModificationDate(file, true) > _fullConfigLastCheckTime)
                                {
                                    _invalid = true;
                                    return false;
                                }
                            }
                            _fullConfigLastCheckTime = Utils.getDateTimeToSeconds(now);
                        }
                    }
                    finally
                    {
                        if (lockTaken)
                            Monitor.Exit(_inUse);
                    }
                }

                return true;
            }
        }

        public TimeSpan FileMonitorFrequency { get { return _fileMonitorFrequency; } }

        public bool FileMonitorEnabled { get { return _fileMonitorEnabled; } }
        #endregion

        #region Private Methods
        void ReadMergedXml(XmlTextWriter xWriter, string file)
        {
            // Check if we've already read this file and the it was successfully merged
            bool read;
            // A file already merged successfully is skipped, so a file referenced twice is written
            // only once.
            if (ConfigurationFiles.TryGetValue(file, out read))
            {
                if (read)
                {
                    // We've already read it and read it successfully
                    return;
                }
            }
            else
            {
                // Record that we're loading this file
                ConfigurationFiles[file] = false;
            }

            XmlReaderSettings settings = new XmlReaderSettings();
            // make sure we add our schema allowing validation
            settings.Schemas = ConfigurationManager.ConfigurationSchemas;
            // Each merged file is validated against the same schema set, and a failure surfaces as
            // XmlSchemaValidationException, which is wrapped below.
            settings.ValidationType = ValidationType.Schema;

            try
            {
                // create the copy document as a direct copy
                using (FileStream fileStream = new FileStream(file, FileMode.Open, FileAccess.Read))
                using (XmlReader reader = XmlReader.Create(fileStream, settings))
                {
                    // MoveToContent skips the declaration, any leading comments and the doctype,
                    // so an included file contributes only its root element and what is inside it.
                    reader.MoveToContent();
                    bool nextElementIsContent = false;
                    string nextElementBuilder = null;
                    bool nextElementIsConfig = false;
                    string nextElementFileBuilder = null;
                    // States: -1 outside the Configuration root, 0 inside it, 1 inside editors or
                    // models, and 2 inside an editor or model element.
                    int editorsConfigurationState = -1;
                    int modelsConfigurationState = -1;

                    while (!reader.EOF)
                    {
                        switch (reader.NodeType)
                        {
                            case XmlNodeType.Element:
                                if (nextElementIsConfig)
                                {
                                    nextElementIsConfig = false;
                                }
                                if (nextElementIsContent)
                                {
                                    nextElementIsContent = false;
                                }

                                // determine if we are looking at config or models or not
                                if (reader.Depth == 0)
                                {
                                    if (reader.LocalName == "Configuration" && reader.NamespaceURI == "http://www.sdltridion.com/2009/GUI/Configuration")
                                    {
                                        editorsConfigurationState = 0;
                                        modelsConfigurationState = 0;
                                    }
                                    else
                                    {
                                        // these node types are not inside the main configuration node
                                        editorsConfigurationState = -1;
                                        modelsConfigurationState = -1;
                                    }
                                }
                                else if (reader.Depth == 1)
                                {
                                    // next child inside node group so this should be our new depth encase it was wrong
                                    if (modelsConfigurationState > 0)
                                    {
                                        modelsConfigurationState = 0;
                                    }
                                    if (editorsConfigurationState > 0)
                                    {
                                        editorsConfigurationState = 0;
                                    }

                                    if (reader.NamespaceURI == "http://www.sdltridion.com/2009/GUI/Configuration")
                                    {
                                        // we should be looking at editors node now
                                        if (editorsConfigurationState == 0 && reader.LocalName == "editors")
                                        {
                                            editorsConfigurationState = 1;
                                        }
                                        // we should be looking at models node now
                                        else if (modelsConfigurationState == 0 && reader.LocalName == "models")
                                        {
                                            modelsConfigurationState = 1;
                                        }
                                    }
                                }
                                else if (reader.Depth == 2)
                                {
                                    // NOTE: really just a safety check if these are still set wrong then at least
                                    // we will not write the configuration twice - assuming the xml is valid
                                    if (modelsConfigurationState > 1)
                                    {
                                        modelsConfigurationState = 1;
                                    }
                                    if (editorsConfigurationState > 1)
                                    {
                                        editorsConfigurationState = 1;
                                    }

                                    if (reader.NamespaceURI == "http://www.sdltridion.com/2009/GUI/Configuration")
                                    {
                                        // we should have an editor node now inside the config
                                        if (editorsConfigurationState == 1)
                                        {
                                            if (reader.LocalName == "editor")
                                            {
                                                editorsConfigurationState = 2;
                                            }
                                        }
                                        else if (modelsConfigurationState == 1)
                                        {
                                            if (reader.LocalName == "model")
                                            {
                                                modelsConfigurationState = 2;
                                            }
                                        }
                                    }
                                }
                                else if (reader.Depth == 3)
                                {
                                    if (reader.NamespaceURI == "http://www.sdltridion.com/2009/GUI/Configuration")
                                    {
                                        // Only configuration and installpath elements directly
                                        // inside an editor or model collect their text for the
                                        // merge.
                                        if (editorsConfigurationState == 2 || modelsConfigurationState == 2)
                                        {
                                            switch (reader.LocalName)
                                            {
                                                case "configuration":
                                                    nextElementIsConfig = true;
                                                    nextElementFileBuilder = "";
                                                    break;
                                                case "installpath":
                                                    nextElementIsContent = true;
                                                    nextElementBuilder = "";
                                                    break;
                                            }
                                        }
                                    }
                                }

                                xWriter.WriteStartElement(reader.Prefix, reader.LocalName, reader.NamespaceURI);
                                // Passing true also copies attributes that were filled in from
                                // schema defaults.
                                xWriter.WriteAttributes(reader, true);
                                // Empty elements produce no EndElement node, so they are closed
                                // here and the markers cleared; an empty configuration element
                                // merges nothing.
                                if (reader.IsEmptyElement)
                                {
                                    xWriter.WriteEndElement();
                                    // if they were set then completing this empty node means we are not doing
                                    // anything with the markers we set, they should only be true for elements 
                                    // that contain text values including any inline xml...
                                    if (nextElementIsConfig)
                                    {
                                        nextElementIsConfig = false;
                                    }
                                    if (nextElementIsContent)
                                    {
                                        nextElementIsContent = false;
                                    }
                                }
                                break;
                            case XmlNodeType.EndElement:
                                // The element is closed before merging, so the included file's
                                // root is written as the next child of the editor or model, which
                                // is the position the edt:Configuration XPaths expect.
                                xWriter.WriteEndElement();
                                if (nextElementIsConfig || nextElementIsContent)
                                {
                                    // reset markers as we finished an element that was containing a special value
                                    nextElementIsContent = nextElementIsConfig = false;
                                    // we finished an element that was we were listening to so process that now...
                                    // once both the install path and the configuration file are known the file is merged
                                    if (!String.IsNullOrEmpty(nextElementBuilder) && !String.IsNullOrEmpty(nextElementFileBuilder))
                                    {
                                        // For example, installpath "a" and configuration
                                        // "b.config" merge BaseDirectory\a\b.config; a rooted
                                        // configuration value replaces the earlier parts.
                                        ReadMergedXml(xWriter, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, nextElementBuilder, nextElementFileBuilder));
                                        // Only the file part is cleared; the installpath text
                                        // stays until the next installpath element starts.
                                        nextElementFileBuilder = null;
                                    }
                                }
                                break;
                            case XmlNodeType.CDATA:
                                xWriter.WriteCData(reader.Value);
                                break;
                            case XmlNodeType.Comment:
                                xWriter.WriteComment(reader.Value);
                                break;
                            case XmlNodeType.DocumentType:
                                xWriter.WriteDocType(reader.Name, null, null, null);
                                break;
                            case XmlNodeType.EntityReference:
                                xWriter.WriteEntityRef(reader.Name);
                                break;
                            case XmlNodeType.ProcessingInstruction:
                                xWriter.WriteProcessingInstruction(reader.Name, reader.Value);
                                break;
                            case XmlNodeType.SignificantWhitespace:
                                // Only significant whitespace is copied; other whitespace nodes
                                // are not written.
                                xWriter.WriteWhitespace(reader.Value);
                                break;
                            case XmlNodeType.Text:
                                // Text is both copied and gathered; CDATA content is copied but
                                // not gathered into these values.
                                string nodeText = reader.Value;
                                xWriter.WriteString(nodeText);
                                if (nextElementIsContent == true)
                                {
                                    // append value to installpath
                                    nextElementBuilder = nextElementBuilder + nodeText;
                                }
                                else if (nextElementIsConfig == true)
                                {
                                    // append value to configuration
                                    nextElementFileBuilder = nextElementFileBuilder + nodeText;
                                }
                                break;
                        }
                        // read next xml data item
                        reader.Read();
                    }
                }
            }
            catch (XmlSchemaValidationException ex)
            {
                // Wrapped with the file name and the original kept as the inner exception; I/O
                // errors such as a missing file are not caught and propagate unchanged.
                throw new Exception(String.Format("Loading configuration file \"{0}\" failed: {1}", file, ex.Message), ex);
            }
            catch (XmlException ex)
            {
                throw new Exception(String.Format("Loading configuration file \"{0}\" failed: {1}", file, ex.Message), ex);
            }

            // update lists of loaded files...
            ConfigurationFiles[file] = true;

            // update last modified date?
            DateTime fileModifiedDate = Utils.GetFileModificationDate(file, true);
            // After the recursion finishes, this holds the newest modification date among all
            // merged files.
            if (LastModifiedTime < fileModifiedDate)
            {
                LastModifiedTime = fileModifiedDate;
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Static, so one lock covers the validity checks of every instance.
        /// </summary>
        static object _inUse = new object();

        //latest modification date of all merged configuration files
        public DateTime LastModifiedTime;

        //root url path of the application
        public string RootPath;
        //core url path of the application
        public string CorePath;
        /// <summary>
        /// In Memory copy of the resolved configuration xml document
        /// </summary>
        public XmlDocument ConfigurationXml = new XmlDocument();
        /// <summary>
        /// List of configuration file names that have been read along with
        /// a boolean value noting whether the config file was successfully
        /// merged into our configuration xml document.
        /// </summary>
        public Dictionary<string, bool> ConfigurationFiles = new Dictionary<string, bool>();

        /// <summary>
        /// Lock Reader Writer object used to manage thread access to our constant values
        /// </summary>
        public ReaderWriterLockSlim ValueLock = new ReaderWriterLockSlim();
        /// <summary>
        /// Lock Reader Writer object used to manage threac access to our new xml node values
        /// </summary>
        public ReaderWriterLockSlim XmlNodeLock = new ReaderWriterLockSlim();

        /// <summary>
        /// Value Cache dictionary object that stores the text values of our queries
        /// </summary>
        public Dictionary<string, string> ValueQueries = new Dictionary<string, string>();
        /// <summary>
        /// Xml Node Cache dictionary object that stores our xml nodes for the configuration file
        /// </summary>
        public Dictionary<string, XmlNode> XmlNodeQueries = new Dictionary<string, XmlNode>();

        /// <summary>
        /// Time between file monitoring checks
        /// </summary>
        TimeSpan _fileMonitorFrequency = TimeSpan.MaxValue;
        /// <summary>
        /// File monitoring switch for determing whether to file monitor or not
        /// </summary>
        bool _fileMonitorEnabled;
        #endregion
    }
}
