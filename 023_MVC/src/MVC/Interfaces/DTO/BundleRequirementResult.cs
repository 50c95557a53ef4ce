using System.Linq;
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Models.Interfaces.DTO
{
    /// <summary>
    /// Contains the results from a check for required bundles
    /// </summary>
    [DataContract(Namespace = "http://schemas.datacontract.org/2004/07/Tridion.Web.UI.Models.TCM60.Interfaces")]
    public struct BundleRequirementResult
    {
        /// <summary>
        /// Members are serialized under their property names, so renaming a property changes the
        /// wire contract that callers see.
        /// </summary>
        [DataMember]
        public string Id { get; set; }

        [DataMember]
        public bool Required { get; set; }

        [DataMember]
        public bool AlreadyAdded { get; set; }
    }
}
