using System;
using Newtonsoft.Json;

namespace Garletor.Connectors.Common.Contract.ConnectedInfo
{
    /// <summary>
    /// Contains information related to a file based connected document.
    /// </summary>
    [Serializable]
    [CLSCompliant(true)]
    public class ConnectedFile : ConnectedFileSystemEntry
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ConnectedFile()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        public ConnectedFile(string fullName) : base(fullName)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        /// <param name="id">id</param>
        /// <param name="parentId">parentId</param>
        public ConnectedFile(string fullName, string id, string parentId) : base(fullName, id, parentId)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        /// <param name="id">id</param>
        /// <param name="parentId">parentId</param>
        /// <param name="size">size</param>
        /// <param name="mimeType">mimeType</param>
        public ConnectedFile(string fullName, string id, string parentId, long size, string mimeType) : base(fullName, id, parentId)
        {
            // Size and MimeType are set after the base constructor has normalized FullName and
            // stored the ids.
            Size = size;
            MimeType = mimeType;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        /// <param name="id">id</param>
        /// <param name="parentId">parentId</param>
        /// <param name="size">size</param>
        /// <param name="mimeType">mimeType</param>
        /// <param name="lastWriteTime">lastWriteTime</param>
        public ConnectedFile(string fullName, string id, string parentId, long size, string mimeType, DateTime lastWriteTime) : base(fullName, id, parentId, lastWriteTime)
        {
            Size = size;
            MimeType = mimeType;
        }
        /// <summary>
        /// Gets or sets the name of the provider.
        /// </summary>
        /// <value>
        /// The name of the provider.
        /// </value>
        [JsonProperty]
        public string ProviderName { get; set; }

        /// <summary>
        /// Gets or sets the locale.
        /// </summary>
        /// <value>
        /// The locale.
        /// </value>
        [JsonProperty] public string Locale { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the size.
        /// </summary>
        /// <value>
        /// The size.
        /// </value>
        [JsonProperty]
        public long Size { get; set; }

        /// <summary>
        /// Gets or sets the type of the MIME.
        /// </summary>
        /// <value>
        /// The type of the MIME.
        /// </value>
        [JsonProperty]
        public string MimeType { get; set; } = string.Empty;

        /// <summary>
        /// Equals operator.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public override bool Equals(ConnectedFileSystemEntry other)
        {
            // Anything that is not a ConnectedFile, including a ConnectedFolder with identical
            // base fields, is unequal here.
            if (!(other is ConnectedFile connectedFile))
                return false;

            if (!base.Equals(other))
                return false;

            // Beyond the base fields, MimeType and Size must match. ProviderName and Locale are
            // ignored, so files differing only in those compare equal.
            return string.Equals(MimeType, connectedFile.MimeType) && Size.Equals(connectedFile.Size);
        }

        /// <inheritdoc cref="Equals(object)"/>
        public override int GetHashCode()
        {
            unchecked
            {
                const int hashMix = 397;
                // The hash uses the same fields as Equals, so equal files hash alike. unchecked
                // lets the multiply by 397 wrap on overflow instead of throwing. A null MimeType
                // contributes 0.
                var tempHash = (base.GetHashCode() * hashMix) ^ (MimeType?.GetHashCode() ?? 0);
                return (tempHash * hashMix) ^ Size.GetHashCode();
            }
        }
    }

    /// <summary>
    /// Extension methods for ConnectedFile
    /// </summary>
    public static class ConnectedFileExtension
    {
        /// <summary>
        /// Get the information of input connected file instance.
        /// </summary>
        /// <param name="connectedFile">connected file</param>
        /// <returns>connected file info</returns>
        public static string Info(this ConnectedFile connectedFile)
        {
            if (connectedFile == null)
            {
                return "[ConnectedFile is null]";
            }

            // FullName and ParentId are left out of this line, and values are written unhashed.
            return $"[ConnectedFile Name={connectedFile.Name} Id={connectedFile.Id} MimeType={connectedFile.MimeType} Size={connectedFile.Size} ]";
        }

        /// <summary>
        /// Check if the input object instance is valid
        /// 1. Check if the input object instance is null
        /// 2. Check if the mandatory property is null
        /// </summary>
        /// <param name="connectedFile">connected file</param>
        /// <returns>connected file</returns>
        public static bool IsValid(this ConnectedFile connectedFile)
        {
            if (connectedFile == null)
            {
                return false;
            }
            // MimeType is required here but Size and LastWriteTime are not.
            return (!string.IsNullOrWhiteSpace(connectedFile.Id) && !string.IsNullOrWhiteSpace(connectedFile.FullName) && 
                !string.IsNullOrWhiteSpace(connectedFile.Name) && !string.IsNullOrWhiteSpace(connectedFile.MimeType));
        }

        /// <summary>
        /// Check if the input object instance is fully formed
        /// 1. Check if the input object instance is null
        /// 2. Check if the mandatory property is null
        /// </summary>
        /// <param name="connectedFile">connected file</param>
        /// <returns>connected file</returns>
        public static bool IsFullyFormed(this ConnectedFile connectedFile)
        {
            if (connectedFile == null)
            {
                return false;
            }
            // A zero-byte file is never fully formed. LastWriteTime is MinValue unless the
            // lastWriteTime constructor or setter supplied it. MimeType is not checked here.
            if (string.IsNullOrWhiteSpace(connectedFile.Id) || string.IsNullOrWhiteSpace(connectedFile.FullName) ||
                string.IsNullOrWhiteSpace(connectedFile.Name) || connectedFile.Size < 1 ||
                connectedFile.LastWriteTime == DateTime.MinValue)
            {
                return false;
            }
            return true;
        }
    }
}
