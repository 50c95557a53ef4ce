using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Service contract

    // CheckOutItem, CheckInItem, RollbackItem and UndoCheckOutItem return an empty string on
    // success and a message on failure. DeleteVersion returns void, so its failures can only
    // arrive as faults. version is a plain int that the contract does not check against existing
    // versions. RollbackItem's deleteVersions decides whether versions newer than the rolled-back
    // one are kept.
    [ServiceContractAttribute(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "Versioning")]

    #endregion
    public interface IWSVersioning
    {
        /// <summary>
        ///     Performs a checkout on an item
        /// </summary>
        /// <param name="id">ID of the item to checkout</param>
        /// <param name="permanent">Do not record the checkout in operation history</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string CheckOutItem(string id, bool permanent);

        /// <summary>
        ///     Checks-in an item
        /// </summary>
        /// <param name="id">ID of the item to checkin</param>
        /// <param name="permanent">Do not record the checkin in operation history</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string CheckInItem(string id, bool permanent);

        /// <summary>
        ///     Delete the version of the item
        /// </summary>
        /// <param name="id">ID of the item</param>
        /// <param name="version">Version to be deleted</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        void DeleteVersion(string id, int version);

        /// <summary>
        ///     Rolls-back the item to specified version
        /// </summary>
        /// <param name="id">ID of the item to be rolled back</param>
        /// <param name="version">Version to be rolled back</param>
        /// <param name="deleteVersions">Delete the versions newer than the one that is rolled-back</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string RollbackItem(string id, int version, bool deleteVersions);

        /// <summary>
        ///     Undo check-out an item
        /// </summary>
        /// <param name="id">ID of the item</param>
        /// <param name="permanent">Suppress history and event logging</param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string UndoCheckOutItem(string id, bool permanent);
    }
}
