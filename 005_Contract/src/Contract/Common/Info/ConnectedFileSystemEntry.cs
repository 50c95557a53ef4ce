using System;
using System.IO;
using Newtonsoft.Json;

namespace Garletor.Connectors.Common.Contract.ConnectedInfo
{
    /// <summary>
    /// Contains information related to a file system entry.
    /// </summary>
    [Serializable]
    [CLSCompliant(true)]
    public abstract class ConnectedFileSystemEntry
    {    
        /// <summary>
        /// Constructor
        /// </summary>
        protected ConnectedFileSystemEntry() { }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        protected ConnectedFileSystemEntry(string fullName)
        {
            // Whitespace-only names are rejected too, with ArgumentNullException.
            if (string.IsNullOrWhiteSpace(fullName))
            {
                throw new ArgumentNullException(nameof(fullName));
            }

            // All backslashes become forward slashes, so "a\b\c.txt" is stored as "a/b/c.txt".
            // Setting FullName directly skips this.
            FullName = fullName.Replace('\\', '/'); // Normalize full name
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        /// <param name="id">id</param>
        /// <param name="parentId">parentId</param>
        protected ConnectedFileSystemEntry(string fullName, string id, string parentId) : this(fullName)
        {
            // Strict validation not done intentionally to allow certain flexibility
            Id = id;
            // Id and ParentId are stored as given, including null, which replaces the empty-string
            // defaults.
            ParentId = parentId;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        /// <param name="id">id</param>
        /// <param name="parentId">parentId</param>
        /// <param name="lastWriteTime">lastWriteTime</param>
        protected ConnectedFileSystemEntry(string fullName, string id, string parentId, DateTime lastWriteTime) : 
            this(fullName, id, parentId)
        {
            LastWriteTime = lastWriteTime;
        }

        /// <summary>
        /// Gets or sets the name of the full.
        /// </summary>
        /// <value>
        /// The name of the full.
        /// </value>
        /// <remarks>
        /// Folder names should end in '/'.
        /// </remarks>
        [JsonProperty]
        public string FullName { get; set; }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        [JsonProperty]
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets the last write time.
        /// </summary>
        /// <value>
        /// The last write time.
        /// </value>
        [JsonProperty]
        public DateTime LastWriteTime { get; set; }

        /// <summary>
        /// Gets or sets the name of the connected file/folder
        /// </summary>
        /// <value>
        /// The name of the folder.
        /// </value>
        [JsonProperty]
        public string Name
        {
            get
            {
                try
                {
                    // Only a name ending in a separator, such as a folder "docs/sub/", is reduced
                    // to its directory part. A file "docs/a.txt" keeps its whole FullName as Name.
                    // The property has no setter and is always derived.
                    if (FullName.IndexOfAny(Path.GetInvalidPathChars()) == -1 && String.IsNullOrWhiteSpace(Path.GetFileName(FullName))) //Folder id as path
                        return (Path.GetDirectoryName(FullName));
                }
                catch (System.Exception)
                {
                    //Not a path
                    return FullName;
                }
                // Any exception above, for example from a null FullName, also lands on returning
                // FullName unchanged.
                return FullName;
            }
        }

        /// <summary>
        /// Gets or sets the parent id.
        /// </summary>
        /// <value>
        /// The parent id.
        /// </value>
        [JsonProperty]
        public string ParentId { get; set; } = string.Empty;

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public override bool Equals(object obj)
        {
            // A non-entry or null argument is unequal. Entries go to the virtual overload, so
            // subclass rules apply.
            if (!(obj is ConnectedFileSystemEntry connectedFileSystemEntry))
                return false;

            return Equals(connectedFileSystemEntry);
        }

        /// <summary>
        /// Equals.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public virtual bool Equals(ConnectedFileSystemEntry other)
        {
            if (other is null)
                return false;

            if (ReferenceEquals(this, other))
                return true;

            // String comparisons are ordinal and case-sensitive, so paths differing only in case
            // are unequal.
            return string.Equals(Id, other.Id) && LastWriteTime.Equals(other.LastWriteTime) && 
                   string.Equals(Name, other.Name) && string.Equals(ParentId, other.ParentId) && 
                   string.Equals(FullName, other.FullName);
        }

        /// <summary>
        /// GetHashCode
        /// </summary>
        /// <returns></returns>
        public override int GetHashCode()
        {
            unchecked
            {
                const int hashMix = 397;
                // These are the fields Equals compares. Null strings contribute 0, and the 397
                // multiply wraps under unchecked.
                int hashCode = Id?.GetHashCode() ?? 0;
                hashCode = (hashCode * hashMix) ^ LastWriteTime.GetHashCode();
                hashCode = (hashCode * hashMix) ^ (Name?.GetHashCode() ?? 0);
                hashCode = (hashCode * hashMix) ^ (ParentId?.GetHashCode() ?? 0);
                return (hashCode * hashMix) ^ (FullName?.GetHashCode() ?? 0);
            }
        }

        /// <summary>
        /// ==
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator ==(ConnectedFileSystemEntry left, ConnectedFileSystemEntry right)
        {
            // object.Equals treats two nulls as equal and one null as unequal, otherwise calling
            // the virtual Equals on left.
            return Equals(left, right);
        }

        /// <summary>
        /// !=
        /// </summary>
        /// <param name="left"></param>
        /// <param name="right"></param>
        /// <returns></returns>
        public static bool operator !=(ConnectedFileSystemEntry left, ConnectedFileSystemEntry right)
        {
            return !Equals(left, right);
        }
    }
}
