/*
 * Supplies the client's message strings as static properties; each getter returns a fixed literal,
 * with no lookup.
 */
namespace Garletor.Web.Experience.Client
{
    /// <summary>
    /// The client's message strings.
    /// </summary>
    internal static class Resources
    {
        internal static string ErrNoQueryCapability => "The Discovery Service has no SmartTarget query capability; the Experience Optimization query service address is unknown.";
    }
}
