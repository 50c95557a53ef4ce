/*
 * Contract that maps a publication to a web application in an environment, with its primary mapped
 * URL and a relative URL.
 */
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TTM.Interfaces")]
    public struct TopologyMapping
    {
        [DataMember]
        public string Id;

        [DataMember]
        public string EnvironmentPurpose;

        [DataMember]
        public string WebApplicationId;

        [DataMember]
        public string CmEnvironmentId;

        [DataMember]
        public string PrimaryMappedUrl;

        [DataMember]
        public string RelativeUrl;

        [DataMember]
        public string PublicationId;

        /// <summary>
        /// IsOffline is nullable, so a mapping can leave the offline state unset, distinct from
        /// false.
        /// </summary>
        [DataMember]
        public bool? IsOffline;

    }
}
