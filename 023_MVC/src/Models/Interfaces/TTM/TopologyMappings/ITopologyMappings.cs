/*
 * Declares a contract whose single member returns the mappings as one string.
 */
namespace Tridion.Web.UI.Models.Interfaces.TTM
{
    public interface IWSTopologyMappings
    {
        string GetMappings();
    }
}
