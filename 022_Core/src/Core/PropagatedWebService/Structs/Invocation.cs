/*
 * Serializable value type describing one web request as three strings: URL, HTTP verb and body.
 */
using System.Runtime.Serialization;

namespace Tridion.Web.UI.Core
{
    [DataContract]
    public struct Invocation
    {
        [DataMember]
        public string Url;

        [DataMember]
        public string HttpVerb;

        [DataMember]
        public string Body;
    }
}
