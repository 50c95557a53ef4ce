/*
 * Contract for a web application record that links its URL to a website ID, an environment purpose
 * and a CdEnvironmentId.
 */
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    /// <summary>
    /// Shares its contract namespace with TopologyMapping.
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TTM.Interfaces")]
    public struct WebApplicationData
    {
        [DataMember]
        public string Id;

        [DataMember]
        public string EnvironmentPurpose;

        [DataMember]
        public string WebsiteId;

        [DataMember]
        public string Url;

        [DataMember]
        public string CdEnvironmentId;
    }
}
