/*
 * Contract that bundles a workflow work item with its current and next activity instances and its
 * subject item, each carried as an XML string, plus an approval status.
 */
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM54.Interfaces")]
    public struct WorkItemData
    {
        [DataMember]
        public string WorkItemXml;

        [DataMember]
        public string ActivityInstanceXml;

        [DataMember]
        public string NextActivityInstanceXml;

        [DataMember]
        public string ItemXml;

        [DataMember]
        public string ItemErrorXml;

        [DataMember]
        public string ApprovalStatus;

    }
}
