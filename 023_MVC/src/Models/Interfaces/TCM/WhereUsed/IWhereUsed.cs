using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;
using Tridion.Web.UI.Models.Interfaces.DTO;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Service contract

    // These operations return XML as strings. Filter is a DTO read from the JSON body, and columns
    // is a plain int. GetListUsedItems and GetListUsingItems share a signature but look in
    // opposite directions: what the item uses versus what uses the item.
    [ServiceContractAttribute(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "WhereUsed")]

    #endregion
    public interface IWSWhereUsed
    {
        /// <summary>
        ///     Gets items published to target
        /// </summary>
        /// <param name="id">ID item</param>
        /// <returns>XML</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListPublishedTo(string id);

        /// <summary>
        ///     Gets list of items being used
        /// </summary>
        /// <param name="id">Id of the item</param>
        /// <param name="filter">Filter</param>
        /// <param name="columns">Columns</param>
        /// <returns>XML with used items</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListUsedItems(string id, Filter filter, int columns);

        /// <summary>
        ///     Gets list of items where the an item is being used.
        /// </summary>
        /// <param name="id">Id of the item</param>
        /// <param name="filter">Filter</param>
        /// <param name="columns">Columns</param>
        /// <returns>XML with the items where a specified item is in use</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetListUsingItems(string id, Filter filter, int columns);
    }
}
