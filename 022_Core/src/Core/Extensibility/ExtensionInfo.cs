using System.Collections.Generic;

namespace Tridion.Web.UI.Core.Extensibility
{
    /// <summary>
    /// Internal extension metadata class.
    /// </summary>
    public class ExtensionInfo
    {
        public List<ExtensionEntryInfo> ControlsToAdd = new List<ExtensionEntryInfo>();
        public List<string> ControlsToRemove = new List<string>();
        public List<string> ControlsToDisable = new List<string>();
        internal string owner;

        /// <summary>Returns true if any of the added controls is included by logic.</summary>
        public bool IsIncludedByLogic
        {
            get
            {
                // An empty ControlsToAdd gives false. The loop stops at the first entry flagged as
                // included by logic.
                bool result = false;
                foreach (ExtensionEntryInfo entry in ControlsToAdd)
                {
                    if (entry.includedByLogic)
                    {
                        result = true;
                        break;
                    }
                }
                return result;
            }
        }
    }
}
