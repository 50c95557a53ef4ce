using System;
using Tridion.ConnectorFramework.Contracts;

namespace Tridion.ConnectorFramework.Connector.SDK
{
    /// <summary>
    /// This class contains the information needed to get icon and/or thumbnail binaries related to an entity and connector type.
    /// In addition to the information required for retrieving <see cref="IBinary"/> objects, it also contains the Namespace to which the binary refers.
    /// This is the concrete implementation of <see cref="IBinaryReference"/> that is used internally inside the connector framework to communicate with Content Manager.
    /// </summary>
    public class BinaryReference : IBinaryReference
    {
        /// <summary>
        /// This is a constant inidcating whether the type of entity relates to an icon or a thumbnail
        /// </summary>
        public const string ICON = "Icon";

        /// <summary>
        /// This string stores the specific namespace which this binary refers to
        /// </summary>
        public string NamespaceId { get; set; }

        /// <summary>
        /// This string stores the type of entity, either an <see cref="ICON"/> or a Thumbnail
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// This string stores the specific identity of the entity that this binary contains information of
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// This method overrides the default ToString method of the BinaryReference object
        /// </summary>
        /// <returns>
        /// A string representing the object, containing all the properties combined in the following format:
        /// NamespaceId:Type:Id
        /// </returns>
        public override string ToString()
        {
            // Each part is concatenated as it stands and a null part becomes empty. For example,
            // NamespaceId "ns", Type "Icon" and Id "42" give "ns:Icon:42", and a null Type gives
            // "ns::42". A colon inside a part is not escaped.
            return NamespaceId + ":" + Type + ":" + Id;
        }
    }
}
