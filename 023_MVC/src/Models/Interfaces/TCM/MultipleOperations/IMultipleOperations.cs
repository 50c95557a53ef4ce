using System;
using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Service contract & Data contracts

    // The Namespace and Name here make up the contract's identity on the wire. Clients built
    // against "MultipleOperations" stop matching if either value changes.
    [ServiceContractAttribute(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "MultipleOperations")]
    #endregion
    public interface IWSMultipleOperations
    {
        /// <summary>
        ///     Localizes multiple items
        /// </summary>
        /// <param name="items">Items for localization. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleLocalize(string[] items, bool skipOnError);

        /// <summary>
        ///     Unlocalizes multiple items
        /// </summary>
        /// <param name="items">Items for unlocalization. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleUnlocalize(string[] items, bool skipOnError);

        /// <summary>
        ///     Multiple checkout items
        /// </summary>
        /// <param name="items">Items for checkout. (in json array format)</param>
        /// <param name="permanent">checkout all items permanently.</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleCheckOut(string[] items, bool permanent, bool skipOnError);

        /// <summary>
        ///     Multiple checkin items
        /// </summary>
        /// <param name="items">Items for checkin. (in json array format)</param>
        /// <param name="permanent">checkin all items permanently.</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleCheckIn(string[] items, bool permanent, bool skipOnError);

        /// <summary>
        ///     Undo multiple checkout items
        /// </summary>
        /// <param name="items">Items for undocheckout. (in json array format)</param>
        /// <param name="permanent">checkout all items permanently.</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleUndoCheckOut(string[] items, bool permanent, bool skipOnError);

        /// <summary>
        ///     Deletes multiple item
        /// </summary>
        /// <param name="items">Items to be deleted. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleDelete(string[] items, bool skipOnError);

        /// <summary>
        ///     Deletes multiple item (keywords only)
        /// </summary>
        /// <param name="items">Items to be deleted. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleDeleteKeywordBranch(string[] items, bool skipOnError);

        /// <summary>
        ///     Deletes version of multiple items
        /// </summary>
        /// <param name="items">Items of which the version to be deleted. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleDeleteVersion(string[] items, bool skipOnError);

        /// <summary>
        ///     Copies multiple items
        /// </summary>
        /// <param name="items">Items to be copied. (in json array format)</param>
        /// <param name="target">ID of the destination/target folder or parent.</param>
        /// <param name="makeUnique">true - defrost the keyword, false - copy as is</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleCopyPaste(string[] items, string target, bool makeUnique, bool skipOnError);

        /// <summary>
        ///     Moves multiple items
        /// </summary>
        /// <param name="items">Items to be moved. (in json array format)</param>
        /// <param name="target">ID of the destination/target folder or parent.</param>
        /// <param name="makeUnique">true - defrost the keyword, false - move as is</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleCutPaste(string[] items, string target, bool makeUnique, bool skipOnError);

        /// <summary>
        ///     Enables multiple items
        /// </summary>
        /// <param name="items">Items to be enabled. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleEnable(string[] items, bool skipOnError);

        /// <summary>
        ///     Disables multiple items
        /// </summary>
        /// <param name="items">Items to be disabled. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleDisable(string[] items, bool skipOnError);

        /// <summary>
        ///     Starts multiple activity
        /// </summary>
        /// <param name="items">Items to be started. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleStartActivity(string[] items, bool skipOnError);

        /// <summary>
        ///     Finishes multiple activity
        /// </summary>
        /// <param name="items">Items to be finished. (in json array format)</param>
        /// <param name="message">Message</param>
        /// <param name="nextActivity">ID of the next activity</param>
        /// <param name="dynamicAssignee">ID of the assignee</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleFinishActivity(string[] items, string message, string nextActivity, string dynamicAssignee,
            bool skipOnError);

        /// <summary>
        ///     Classifies multiple items
        /// </summary>
        /// <param name="items">Items to be classified. (in json array format)</param>
        /// <param name="keywords">Keywords to set to the item. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleClassify(string[] items, string[] keywords, bool skipOnError);

        /// <summary>
        ///     Unclassifies multiple items
        /// </summary>
        /// <param name="items">Items to be unclassified. (in json array format)</param>
        /// <param name="keywords">Keywords to remove from the item. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleUnclassify(string[] items, string[] keywords, bool skipOnError);

        /// <summary>
        ///     Reclassifies multiple items
        /// </summary>
        /// <param name="items">Items to be reclassified. (in json array format)</param>
        /// <param name="keywordsToRemove">Keywords to remove from the item. (in json array format)</param>
        /// <param name="keywordsToAdd">Keywords to add to the item. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.<br />
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleReclassify(string[] items, string[] keywordsToRemove, string[] keywordsToAdd, bool skipOnError);

        /// <summary>
        ///     Starts a new multiple operations.
        /// </summary>
        /// <param name="operation">Type of the operation.</param>
        /// <param name="items">Items. (in json array format)</param>
        /// <param name="skipOnError">
        ///     True - skip rest of the operations if error occured.<br />
        ///     False - continue.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string StartMultipleOperations(string operation, string[] items, bool skipOnError);

        /// <summary>
        ///     Queries the state of the multiple operation.
        /// </summary>
        /// <param name="id">Id ID of the multi operation.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string QueryMultipleOperations(string id);

        /// <summary>
        ///     Stops the multiple operation.
        /// </summary>
        /// <param name="id">ID of the multi operation.</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string StopMultipleOperations(string id);

        /// <summary>
        ///     Promotes existing version of components to a higher publication.
        /// </summary>
        /// <param name="items">Items for promotion. (in json array format)</param>
        /// <param name="publicationId">ID of the publication</param>
        /// <param name="operationMode">Operation mode</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultiplePromote(string[] items, string publicationId, int operationMode, bool skipOnError);

        /// <summary>
        ///     Demotes existing version of components to a lower publication.
        /// </summary>
        /// <param name="items">Items for demote. (in json array format)</param>
        /// <param name="publicationId">Id of the publication</param>
        /// <param name="operationMode">Operation Mode</param>
        /// <param name="skipOnError">
        ///     True - skip rest of items if error occured.
        ///     False - continue for each item.
        /// </param>
        /// <returns>Empty string if successfull or message describing the problem</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string MultipleDemote(string[] items, string publicationId, int operationMode, bool skipOnError);
    }
}
