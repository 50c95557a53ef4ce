using System;
using Newtonsoft.Json;

namespace Garletor.Connectors.Common.Contract.ConnectedInfo
{
    /// <summary>
    /// Represents an strategic object related to a connected system.
    /// </summary>
    [Serializable]
    internal class ConnectedSystemIdentity
    {
        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [JsonProperty("id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [JsonProperty("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the parent id.
        /// </summary>
        /// <value>
        /// The parent id.
        /// </value>
        [JsonProperty("parentId")]
        public string ParentId { get; set; }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>
        /// The context.
        /// </value>
        [JsonProperty("context")]
        public string Context { get; set; }

        /// <summary>
        /// Gets or sets the status.
        /// </summary>
        /// <value>
        /// The status.
        /// </value>
        [JsonProperty("status")]
        public string Status { get; set; }
    }

    /// <summary>
    /// Extension methods for ConnectedFileSystemIdentity
    /// </summary>
    [Serializable]
    internal static class ConnectedSystemIdentityExtension
    {
        /// <summary>
        /// Check if the input object instance is valid, only check context property
        /// 1. Check if the input object instance is null
        /// 2. Check if the their property value is null or not.
        /// </summary>
        /// <param name="connectedFileSystemIdentity">connected file system indentity</param>
        /// <returns>connected file system identity</returns>
        public static bool IsValid(this ConnectedSystemIdentity connectedFileSystemIdentity)
        {
            if (connectedFileSystemIdentity == null)
            {
                return false;
            }
            // Only Context decides validity. Id, Name, ParentId and Status may all be blank.
            return (!string.IsNullOrWhiteSpace(connectedFileSystemIdentity.Context));
        }

        /// <summary>
        /// Get the information of input connected file instance.
        /// </summary>
        /// <param name="connectedFileSystemIdentity">connected file system indentity</param>
        /// <returns>connected file system identity</returns>
        public static string Info(this ConnectedSystemIdentity connectedFileSystemIdentity)
        {
            if (connectedFileSystemIdentity == null)
            {
                return "[ConnectedFileSystemIdentity is null]";
            }
            // The log label reads ConnectedFileSystemIdentity, not the type name, and all fields
            // are written unhashed.
            return $"[ConnectedFileSystemIdentity Id={connectedFileSystemIdentity.Id} Context={connectedFileSystemIdentity.Context} Name={connectedFileSystemIdentity.Name} ParentId={connectedFileSystemIdentity.ParentId} Status={connectedFileSystemIdentity.Status}]";
        }
    }
}
