/*
 * Adds two extension methods to ConnectedSystemIdentity: a validity check that needs a non-null
 * object with a non-blank Context, and a one-line dump of all five fields.
 */
using System;

namespace Garletor.Connectors.Common.Extension.Identity
{
    [Serializable]
    public static class ConnectedSystemIdentityExtension
    {
        public static bool IsValid(this ConnectedSystemIdentity connectedFileSystemIdentity)
        {
            if (connectedFileSystemIdentity == null)
            {
                return false;
            }

            // Other fields may be empty, while a Context of " " still gives false.
            return !string.IsNullOrWhiteSpace(connectedFileSystemIdentity.Context);            
        }

        public static string Info(this ConnectedSystemIdentity connectedFileSystemIdentity)
        {
            // A null identity gives a fixed marker string instead of an exception.
            if (connectedFileSystemIdentity == null) return "[ConnectedFileSystemIdentity is null]";

            return "[ConnectedFileSystemIdentity Id=" + connectedFileSystemIdentity.Id + 
                " Context=" + connectedFileSystemIdentity.Context + 
                " Name=" + connectedFileSystemIdentity.Name + 
                " ParentId=" + connectedFileSystemIdentity.ParentId + 
                " Status=" + connectedFileSystemIdentity.Status + 
                "]";
        }
    }
}
