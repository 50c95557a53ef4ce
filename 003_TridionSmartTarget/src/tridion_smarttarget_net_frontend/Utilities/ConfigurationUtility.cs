using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;

namespace Tridion.SmartTarget.Utils
{
    /// <summary>
    /// A small utility class for accessing values from the xml configuration
    /// </summary>
    public static class ConfigurationUtility
    {
        private const string DefaultConfigFilename = "smarttarget_conf.xml";
        private const string AppConfigLocationKey = "smarttarget_conf_location";
        /// <summary>
        /// Loaded once on first access and then kept for the life of the process.
        /// </summary>
        private static XDocument _configuration;

        /// <summary>
        /// Query Timeout
        /// </summary>
        public static string QueryTimeout => GetSetting("/Configuration/SmartTarget/Timeouts/Query", "200");

        /// <summary>
        /// Global (default) value for allowing duplicate elements.
        /// </summary>
        public static bool DefaultAllowDuplicates => GetBooleanSetting("/Configuration/SmartTarget/DefaultValues/AllowDuplicates", true);

        /// <summary>
        /// Flag for including SmartTarget Audience Segments as Triggers.
        /// </summary>
        public static bool AddSmartTargetDataToClaimStore => GetBooleanSetting("/Configuration/SmartTarget/AmbientData/AddSmartTargetDataToClaimStore", true);

        /// <summary>
        /// Trigger and Time-To-Live Timeout
        /// </summary>
        public static int TriggerTimeout => GetIntegerSetting("/Configuration/SmartTarget/Timeouts/Triggers", 2000);

        /// <summary>
        /// Return the value (as text) of the element or attribute at the specified xpath, or null
        /// if no such element or attribute is found.
        /// </summary>
        /// <param name="xpath">The xpath of the element or attribute to retrieve.</param>
        /// <returns>The configuration setting (if found), or null if it is not found.</returns>
        public static string GetProperty(string xpath)
        {
            return GetSetting(xpath);
        }

        /// <summary>
        /// Return the value (as text) of the element or attribute at the specified xpath, with the specified default value
        /// if no such element or attribute is found.
        /// </summary>
        /// <param name="xpath">The xpath of the element or attribute to retrieve.</param>
        /// <param name="defaultValue">The value to return if no such element or attribute is found.</param>
        /// <returns>The configuration setting (if found), otherwise the default value.</returns>
        internal static string GetSetting(string xpath, string defaultValue = null)
        {
            EnsureConfigurationLoaded();
            // Treats the path as an attribute path when its last '@' comes after its last '/'.
            // "/A/B/@name" selects an attribute, while "/A/B[@x='1']/C" selects element C.
            if (xpath.LastIndexOf("@", System.StringComparison.Ordinal) > xpath.LastIndexOf("/", System.StringComparison.Ordinal))
            {
                var element = ((System.Collections.IEnumerable)_configuration.XPathEvaluate(xpath)).OfType<XAttribute>().FirstOrDefault();
                // A present but blank value counts as missing, so the default is returned.
                if (element == null || string.IsNullOrWhiteSpace(element.Value))
                {
                    return defaultValue;
                }
                return element.Value;
            }
            else
            {
                var element = _configuration.XPathSelectElement(xpath);
                if (element == null || string.IsNullOrWhiteSpace(element.Value))
                {
                    return defaultValue;
                }
                return element.Value;
            }
        }

        /// <summary>
        /// Return the boolean value of the configuration element at the specified xpath, looking for value "true"
        /// (case-insensitive) if such a configuration element exists; otherwise evaluates to defaultValue
        /// </summary>
        /// <param name="xpath">The xpath of the element to retrieve.</param>
        /// <param name="defaultValue">The value to return if no configuration was found with the specified xpath.</param>
        /// <returns></returns>
        internal static bool GetBooleanSetting(string xpath, bool defaultValue = false)
        {
            // Only a present element set to "true" (any case) gives true. Any other text,
            // including empty, gives false even when defaultValue is true.
            EnsureConfigurationLoaded();
            var element = _configuration.XPathSelectElement(xpath);
            if (element == null)
            {
                return defaultValue;
            }
            return "true".Equals(element.Value, System.StringComparison.InvariantCultureIgnoreCase);
        }

        internal static int GetIntegerSetting(string xpath, int defaultValue = -1)
        {
            EnsureConfigurationLoaded();
            var element = _configuration.XPathSelectElement(xpath);
            if (element == null || string.IsNullOrWhiteSpace(element.Value))
            {
                return defaultValue;
            }
            // int.Parse uses the current culture and throws FormatException on non-numeric text
            // instead of falling back to the default.
            return int.Parse(element.Value);
        }

        private static void EnsureConfigurationLoaded()
        {
            if (_configuration != null)
            {
                return;
            }
            using (new Measurement())
            {
                // The app setting, when present, overrides the default location <assembly
                // folder>/config/smarttarget_conf.xml.
                var configLocation = System.Configuration.ConfigurationManager.AppSettings.Get(AppConfigLocationKey);
                if (string.IsNullOrWhiteSpace(configLocation))
                {
                    configLocation = Path.Combine(Path.Combine(GetExecutingAssemblyFolder(), "config"), DefaultConfigFilename);
                }
                // If Load throws, _configuration stays null, so the next access tries loading
                // again.
                _configuration = XDocument.Load(configLocation);
            }
        }

        private static string GetExecutingAssemblyFolder()
        {
            // CodeBase is a file URI whose path is escaped (a space appears as %20), so it is
            // unescaped before being used as a directory.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }
    }
}
