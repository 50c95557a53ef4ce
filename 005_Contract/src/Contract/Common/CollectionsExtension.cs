using System.Collections.Generic;

namespace Garletor.Connectors.Common.Contract.Common
{
    /// <summary>
    /// Extension methods for list
    /// </summary>
    public static class CollectionsExtension
    {
        /// <summary>
        /// Get the information of input List of string instance.
        /// </summary>
        /// <param name="list">list</param>
        /// <returns>List info</returns>
        public static string Info(this List<string> list)
        {
            // Null and empty lists print the same text. Items are written unhashed: ["a","b"]
            // gives "[List  value=a  value=b  ]".
            if (list == null || list.Count == 0)
            {
                return "[List ]";
            }
            var info = new System.Text.StringBuilder();
            info.Append("[List ");
            foreach (var item in list)
            {
                info.Append($" value={item} ");
            }
            info.Append(" ]");
            return info.ToString();
        }

        /// <summary>
        /// Get the information of input Dictionary of string, string instance.
        /// </summary>
        /// <param name="paramDictionary">paramDictionary</param>
        /// <returns>Dictionary info</returns>
        public static string Info(this Dictionary<string, string> paramDictionary)
        {
            // Unlike the list overload, a null or empty dictionary yields an empty string. Keys
            // and values are written unhashed.
            if (paramDictionary == null || paramDictionary.Count == 0)
            {
                return string.Empty;
            }
            var info = new System.Text.StringBuilder();
            info.Append("[Dictionary ");
            foreach (var item in paramDictionary)
            {
                info.Append($"[Key={item.Key} value={item.Value}]");
            }
            info.Append(" ]");
            return info.ToString();
        }
    }
}
