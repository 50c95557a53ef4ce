using System;

namespace Garletor.Connectors.Common.Contract.ConnectedInfo
{
    /// <summary>
    /// Contains information related to a folder based connected document.
    /// </summary>
    [Serializable]
    [CLSCompliant(true)]
    public class ConnectedFolder : ConnectedFileSystemEntry
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        public ConnectedFolder(string fullName) : base(fullName)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        /// <param name="id">id</param>
        /// <param name="parentId">parentId</param>
        public ConnectedFolder(string fullName, string id, string parentId) : base(fullName, id, parentId)
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fullName">fullName</param>
        /// <param name="id">id</param>
        /// <param name="parentId">parentId</param>
        /// <param name="lastWriteTime">lastWriteTime</param>
        public ConnectedFolder(string fullName, string id, string parentId, DateTime lastWriteTime) : base(fullName, id, parentId, lastWriteTime)
        {
        }
    }

    /// <summary>
    /// Extension methods for ConnectedFolder
    /// </summary>
    public static class ConnectedFolderExtension
    {
        /// <summary>
        /// Get the information of input connected folder instance.
        /// </summary>
        /// <param name="connectedFolder">connected folder</param>
        /// <returns>connected folder info</returns>
        public static string Info(this ConnectedFolder connectedFolder)
        {
            // Values are written unhashed. Unlike the file line, FullName is included.
            if (connectedFolder == null)
            {
                return "[ConnectedFolder is null]";
            }

            return $"[ConnectedFolder Id={connectedFolder.Id} Name={connectedFolder.Name} FullName={connectedFolder.FullName}]";
        }

        /// <summary>
        /// Check if the input object instance is valid
        /// 1. Check if the input object instance is null
        /// 2. Check if the mandatory property is null
        /// </summary>
        /// <param name="connectedFolder">connected folder</param>
        /// <returns>connected folder check result</returns>
        public static bool IsValid(this ConnectedFolder connectedFolder)
        {
            if (connectedFolder == null)
            {
                return false;
            }
            // Unlike files, folders need no MimeType. LastWriteTime is not checked here.
            return (!string.IsNullOrWhiteSpace(connectedFolder.Id) && !string.IsNullOrWhiteSpace(connectedFolder.FullName) &&
                !string.IsNullOrWhiteSpace(connectedFolder.Name) );
        }

        /// <summary>
        /// Check if the input object instance is fully formed
        /// 1. Check if the input object instance is null
        /// 2. Check if the mandatory property is null
        /// </summary>
        /// <param name="connectedFolder">connected file</param>
        /// <returns>connected folder check result</returns>
        public static bool IsFullyFormed(this ConnectedFolder connectedFolder)
        {
            if (connectedFolder == null)
            {
                return false;
            }
            // LastWriteTime stays MinValue unless the four-argument constructor or the setter
            // supplied it. Folders made with the shorter constructors fail until it is set.
            if (string.IsNullOrWhiteSpace(connectedFolder.Id) || string.IsNullOrWhiteSpace(connectedFolder.FullName) ||
                string.IsNullOrWhiteSpace(connectedFolder.Name) || connectedFolder.LastWriteTime == DateTime.MinValue)
            {
                return false;
            }
            return true;
        }
    }
}
