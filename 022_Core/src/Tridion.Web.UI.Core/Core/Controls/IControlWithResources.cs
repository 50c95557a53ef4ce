using System.Collections.Generic;

namespace Tridion.Web.UI.Core.Controls
{
    /// <summary>
    /// Interfaces implemented by controls for finding the resources to output in a cachable way
    /// </summary>
    public interface IControlWithResources
    {
        /// <summary>
        /// Returns names as strings, filtered to the one requested ResourceType.
        /// </summary>
        List<string> GetResources(ResourceType type);
    }

    /// <summary>
    /// Accumulates the resources declared on this type
    /// </summary>
    public interface IResourcesAttribute
    {
        /// <summary>
        /// Keyed by ResourceType; values hold System.Type entries, not names or paths.
        /// </summary>
        System.Collections.Generic.Dictionary<ResourceType, System.Collections.Generic.List<System.Type>> Resources { get; }
    }
}
