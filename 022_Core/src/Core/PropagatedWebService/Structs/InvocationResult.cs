/*
 * Serializable outcome of a call; as a struct, unset fields default to false, zero and null.
 */
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Core
{
    [DataContract]
    public struct InvocationResult
    {
        [DataMember]
        public bool JsonError;

        [DataMember]
        public int StatusCode;

        [DataMember]
        public string Body;
    }
}
