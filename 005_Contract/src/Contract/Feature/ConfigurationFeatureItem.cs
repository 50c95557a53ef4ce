using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Garletor.Connectors.Common.Contract.Feature
{
    /// <summary>
    /// class for store service feature item;
    /// </summary>
    public class ConfigurationFeatureItem
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ConfigurationFeatureItem()
        {
            // An item built without an explicit flag, or deserialized without isEnabled, counts as
            // enabled.
            this.IsEnabled = true;
        }

        /// <summary>
        /// feature name 
        ///     common feature name list:  
        ///     1. to enable/disable translation memory lookup 
        ///         TranslationMemoryLookupEnableFlag
        ///     2. to enable/disable terminology lookup
        ///         TerminologyLookupEnableFlag
        /// </summary>
        [JsonProperty("name")]
        public string Name { get; set; } 

        /// <summary>
        /// feature value
        /// common feature value list:
        ///     1. feature value for TranslationMemoryLookupEnableFlag:
        ///         isConnected
        ///         isManual
        ///     2. feature value for TerminologyLookupEnableFlag:
        ///         isConnected
        ///         isManual
        /// Sample:
        ///      isManual  isConnected 
        /// </summary>
        [JsonProperty("value")]
        public string Value { get; set; }

        /// <summary>
        /// Defines if the feature is enabled/disabled
        /// Sample:
        /// true
        /// false
        /// </summary>
        [JsonProperty("isEnabled")]
        public bool IsEnabled { get; set; }
        
    }

    /// <summary>
    /// class for store service feature
    /// </summary>
    public static class ConfigurationFeatureItemExtension
    {
        /// <summary>
        /// Check the input connector feature item list and return the get value by feature name
        /// </summary>
        /// <param name="featureItemList">connector feature item list</param>
        /// <param name="name">feature item name</param>
        /// <param name="isEnabled">is enabled</param>
        /// <returns>get feature item value by name, return null if feature item not exist or not enabled</returns>
        public static string GetValueByName(this List<ConfigurationFeatureItem> featureItemList, string name, bool isEnabled = true)
        {
            if (featureItemList == null || string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            
            // Matching is exact and case-sensitive, and the flag must equal isEnabled. Passing
            // false therefore finds only disabled items. With duplicate names the first match
            // wins. Null means no match or a null Value.
            return featureItemList.FirstOrDefault(x => x.Name == name && x.IsEnabled == isEnabled)?.Value;
        }

        /// <summary>
        /// Check the input connector feature item list and return the feature value exist.
        /// </summary>
        /// <param name="featureItemList">connector feature item list</param>
        /// <param name="name">feature item name</param>
        /// <param name="isEnabled">is enabled</param>
        /// <returns>Check if the feature exist, return false if feature item not exist or not enabled</returns>
        public static bool HasValueByName(this List<ConfigurationFeatureItem> featureItemList, string name, bool isEnabled = true)
        {
            if (featureItemList == null || string.IsNullOrWhiteSpace(name))
            {
                return false;
            }

            // This returns true when a matching item exists, even if its Value is null or empty.
            return featureItemList.FirstOrDefault(x => x.Name == name && x.IsEnabled == isEnabled) == null ? false : true;
        }

        /// <summary>
        /// Get the information of input connector feature item instance.
        /// </summary>
        /// <param name="connectorFeatureItem">feature item</param>
        /// <returns>Feature item info</returns>
        public static string Info(this ConfigurationFeatureItem connectorFeatureItem)
        {
            if (connectorFeatureItem == null)
            {
                return "[ConfigurationFeatureItem ]";
            }
            // IsEnabled is not shown, so enabled and disabled items log alike.
            return $"[ConfigurationFeatureItem name={connectorFeatureItem.Name} value={connectorFeatureItem.Value}]";
        }

        /// <summary>
        /// Get the information of input booking process part list instance
        /// </summary>
        /// <param name="configurationFeatureItemList">configuration Feature Item List</param>
        /// <returns>the information of input list</returns>
        public static string Info(this List<ConfigurationFeatureItem> configurationFeatureItemList)
        {
            if (configurationFeatureItemList == null || configurationFeatureItemList.Count == 0)
            {
                return "[List<ConfigurationFeatureItemList> ]";
            }
            var info = new System.Text.StringBuilder();
            info.Append("[List<ConfigurationFeatureItemList> ");
            foreach (var item in configurationFeatureItemList)
            {
                // Items are appended with no separator between them.
                info.Append(item.Info());
            }
            info.Append(" ]");
            return info.ToString();
        }
    }

   
}
