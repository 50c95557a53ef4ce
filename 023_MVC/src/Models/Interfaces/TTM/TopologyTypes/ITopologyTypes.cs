/*
 * Declares a contract that returns topology types as strings, either all of them or one by ID.
 */
namespace Tridion.Web.UI.Models.Interfaces.TTM
{
    public interface IWSTopologyTypes
    {
        string GetListTopologyTypes();
        string GetTopologyType(string id);
    }
}
