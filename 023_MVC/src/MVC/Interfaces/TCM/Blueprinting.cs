/*
 * WCF service contract for BluePrint operations on items: reading the hierarchy and info,
 * localizing, unlocalizing, promoting and demoting. Each operation accepts a JSON POST, returns
 * JSON and carries DataExtenderBehavior. Results come back as plain strings, so their structure
 * lies in the string content; DemoteItem alone returns nothing.
 */
using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Web Service for Blueprinting
    /// <summary>
    /// The Namespace and Name form the contract identity that clients bind to; changing them
    /// changes the service's public contract.
    /// </summary>
    [ServiceContract(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "Blueprinting")]
    public interface IWSBlueprinting
    {
        #region Functions
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior]
        string GetBlueprintHierarchy(string itemId);

        [OperationContract]
        [DataExtenderBehavior]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string LoadBlueprintInfo(string id);

        [OperationContract]
        [DataExtenderBehavior]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string LocalizeItem(string id, bool startEdit);

        [OperationContract]
        [DataExtenderBehavior]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string UnlocalizeItem(string id);

        /// <summary>
        /// operationMode is a plain int, so the contract does not restrict its values.
        /// </summary>
        [OperationContract]
        [DataExtenderBehavior]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        string PromoteItem(string id, string destinationRepositoryId, int operationMode);

        [OperationContract]
        [DataExtenderBehavior]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        void DemoteItem(string id, string destinationRepositoryId, int operationMode);
        #endregion
    }
    #endregion
}
