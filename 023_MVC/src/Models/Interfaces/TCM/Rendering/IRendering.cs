using System.ServiceModel;
using System.ServiceModel.Web;
using Tridion.Web.UI.Core.Extensibility;

namespace Tridion.Web.UI.Models.Interfaces.TCM
{
    #region Service contract

    // Both operations set TreatReturnValueAsXml = false, while the other TCM contracts use the
    // attribute with its default. Their string results are comparison and preview output, and the
    // extender is told not to treat them as XML.
    [ServiceContractAttribute(Namespace = "http://Tridion/Web/UI/Models/TCM", Name = "Rendering")]

    #endregion
    public interface IWSRendering
    {
        /// <summary>
        ///     Gets the XML that represents the difference between two items
        /// </summary>
        /// <param name="id1">Id of the item</param>
        /// <param name="id2">Id of the item</param>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior(TreatReturnValueAsXml = false)]
        string Compare(string id1, string id2);

        ///<summary>
        ///  Preview an item
        /// </summary>
        /// <param name="id">TcmUri of the item</param>
        /// <param name="xml">The XML of the xml to generate a preview of</param>
        /// <param name="orgItemId">The uri of the publication context in which to generate the preview</param>
        /// <param name="orgPubId">Preview With Component.</param>
        /// <param name="previewWithId">Preview With Component.</param>
        /// <param name="previewForTargetGroups">Preview for Target Groups</param>
        /// <returns> Returns the output for component or page preview</returns>
        [OperationContract]
        [WebInvoke(Method = "POST", RequestFormat = WebMessageFormat.Json, ResponseFormat = WebMessageFormat.Json)]
        [DataExtenderBehavior(TreatReturnValueAsXml = false)]
        string Preview(string id, string xml, string orgItemId, string orgPubId, string previewWithId,
            string[] previewForTargetGroups);
    }
}
