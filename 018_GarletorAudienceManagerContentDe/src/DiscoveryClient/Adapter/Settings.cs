using System;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using Garletor.AudienceManager.ContentDelivery.Properties;

namespace Garletor.AudienceManager.ContentDelivery
{
    /// <summary>
    /// Provides access to the tracking settings
    /// </summary>
    internal class Settings
    {
        private const string DefaultConfigFilename = "cd_audience_manager_conf.xml";
        private const string AudienceManagerConfLocationKey = "audience_manager_conf_location";

        /// <summary>
        /// ADF cache duration.
        /// </summary>
        public const string AdfCacheDuration = "AmbientData/CacheDuration";

        /// <summary>
        /// General ADF cache duration of 60 minutes
        /// </summary>
        public const int AdfCacheDurationDefaultValue = 60;

        /// <summary>
        /// Open image.
        /// </summary>
        public const string EmailOpenImage = "Email/OpenImage";

        /// <summary>
        /// Redirect uri placeholder
        /// </summary>
        public const string RedirectUriPlaceholder = "%URI%";

        /// <summary>
        /// Redirect error message when link can't be resolved.
        /// </summary>
        public const string RedirectLinkResolvingError = "Redirect/ErrorResolvingLink";

        /// <summary>
        /// Redirect error message when binary can't be resolved.
        /// </summary>
        public const string RedirectBinaryResolvingError = "Redirect/ErrorResolvingBinary";

        /// <summary>
        /// Redirect error message when a general error occurred
        /// </summary>
        public const string RedirectGeneralError = "Redirect/GeneralError";

        /// <summary>
        /// Redirect adding tracking info.
        /// </summary>
        public const string RedirectAppendTrackingInfo = "Redirect/AppendTrackingInfo";

        /// <summary>
        /// Redirect tracking information parameter name
        /// </summary>
        public const string RedirectTrackingInfoParameterName = "tmcsTrackingInfo";

        /// <summary>
        /// Default publication ID xpath
        /// </summary>
        public const string DefaultPublicationIdKey = "DefaultPublicationId";

        private XmlElement _configRootElement;

        /// <summary>
        /// Gets or sets the name of the config file
        /// </summary>
        /// <value>The name of the config file.</value>
        public string ConfigFilename { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Settings"/> class.
        /// </summary>
        public Settings()
        {
            ConfigFilename = DefaultConfigFilename;
            // Every new Settings instance rereads and parses the XML file. A missing file or
            // malformed XML throws out of this constructor.
            LoadConfiguration();
        }

        /// <summary>
        /// Gets the open image.
        /// </summary>
        /// <value>The open image.</value>
        public string OpenImage
        {
            get { return GetSetting(EmailOpenImage); }
        }

        /// <summary>
        /// Gets the link resolving error.
        /// </summary>
        /// <value>The link resolving error.</value>
        public string LinkResolvingError
        {
            get { return GetSetting(RedirectLinkResolvingError); }
        }

        /// <summary>
        /// Gets the binary resolving error.
        /// </summary>
        /// <value>The binary resolving error.</value>
        public string BinaryResolvingError
        {
            get { return GetSetting(RedirectBinaryResolvingError); }
        }

        /// <summary>
        /// Gets the general redirect error.
        /// </summary>
        /// <value>The general redirect error.</value>
        public string GeneralRedirectError
        {
            get { return GetSetting(RedirectGeneralError); }
        }

        /// <summary>
        /// Gets a value indicating whether [with tracking info].
        /// </summary>
        /// <value><c>true</c> if [with tracking info]; otherwise, <c>false</c>.</value>
        public bool AppendTrackingInfo
        {
            // The setting is mandatory, so its absence throws through GetSetting. Any value other
            // than "true", in any letter case, means false.
            get { return GetSetting(RedirectAppendTrackingInfo).Equals("true", StringComparison.InvariantCultureIgnoreCase); }
        }

        /// <summary>
        /// Gets the default publication id.
        /// </summary>
        /// <value>The default publication id.</value>
        public int? DefaultPublicationId
        {
            get
            {
                // This key is optional: passing false makes an absent node return null instead of
                // throwing.
                var defaultPublicationId = GetSetting(DefaultPublicationIdKey, false);
                if (defaultPublicationId != null)
                {
                    // int.Parse uses the current culture and throws on non-numeric or out-of-range
                    // text. It does not return null in those cases.
                    return int.Parse(defaultPublicationId);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets a setting from the config file.
        /// </summary>
        /// <param name="xpathFromDocumentElement">The setting xpath from document element.</param>
        /// <param name="failIfNotExists">if set to <c>false</c> no exception is thrown.</param>
        /// <returns></returns>
        public string GetSetting(string xpathFromDocumentElement, bool failIfNotExists = true)
        {
            // The key is an XPath relative to the document element. Only the first matching node
            // is used, and InnerText joins all its descendant text.
            var node = _configRootElement.SelectSingleNode(xpathFromDocumentElement);
            if (node != null)
            {
                return node.InnerText;
            }

            if (failIfNotExists)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ErrConfigurationValueNotFound, xpathFromDocumentElement, ConfigFilename));
            }

            return null;
        }

        private void LoadConfiguration()
        {
            // The appSettings entry overrides the file location. A missing, empty or whitespace
            // value falls back to the "config" folder next to the assembly.
            string confFile = ConfigurationManager.AppSettings[AudienceManagerConfLocationKey];
            if (string.IsNullOrWhiteSpace(confFile))
            {
                confFile = Path.Combine(Path.Combine(GetExecutingAssemblyFolder(), "config"), DefaultConfigFilename);
            }

            var configDoc = new XmlDocument();
            configDoc.Load(confFile);

            _configRootElement = configDoc.DocumentElement;
        }

        private string GetExecutingAssemblyFolder()
        {
            // CodeBase is a file URI, so the path is URI-escaped. Unescaping turns sequences such
            // as "%20" back into spaces before the folder name is taken.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }
    }
}
