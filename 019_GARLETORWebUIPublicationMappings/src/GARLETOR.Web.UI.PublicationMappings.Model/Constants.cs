/*
 * Holds the XML namespace and its pm prefix used by the mapping, topology and web-application XML.
 */
using System.Xml.Linq;

namespace GARLETOR.Web.UI.PublicationMappings.Model
{
    public class Constants
    {
        public static readonly XNamespace PublicationMappingsNamespace = "http://www.sdltridion.com/2015/PublicationMappings";
        public const string PublicationMappingsPrefix = "pm";
    }
}
