/*
 * Item models one entry returned by the service. Deserialize reads the scalar fields through the
 * ProxyObject helpers, turns the two URI tokens into TcmUri objects, then fills the attribute
 * dictionary that the constructor created. Promotion and ResultSet both call Deserialize for each
 * entry in their item lists.
 */
using Newtonsoft.Json.Linq;
using Garletor.Web.Experience.Client.Utils;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class Item : ProxyObject
    {
        public string Id { get; set; }
        public TcmUri ComponentUri { get; set; }
        public TcmUri TemplateUri { get; set; }
        public string ItemLinkDetail { get; set; }
        public string UserType { get; set; }
        public string RefView { get; set; }
        public string RefPromotion { get; set; }
        public string RefFacet { get; set; }
        public string RefSearch { get; set; }
        public Dictionary<string, Attribute> Attributes { get; set; }
        public string Region { get; set; }
        public bool Visible { get; set; }
        public string ComponentUriAsString { get; set; }
        public string RenderedComponentPresentation { get; set; }
        public string TemplateUriAsString { get; set; }
        public string PromotionID { get; set; }

        public Item()
        {
            // Created up front so Deserialize can add into it, and so callers get an empty
            // dictionary rather than null when no attributes were sent.
            Attributes = new Dictionary<string, Attribute>();
        }

        internal static Item Deserialize(JToken item)
        {
            Item result = new Item
            {
                Id = GetTokenValue(item, "Id"),
                ComponentUri = TcmUri.Deserialize(item["ComponentUri".ToCamelCase()]),
                TemplateUri = TcmUri.Deserialize(item["TemplateUri".ToCamelCase()]),
                ItemLinkDetail = GetTokenValue(item, "ItemLinkDetail"),
                UserType = GetTokenValue(item, "UserType"),
                RefView = GetTokenValue(item, "RefView"),
                RefPromotion = GetTokenValue(item, "RefPromotion"),
                RefFacet = GetTokenValue(item, "RefFacet"),
                RefSearch = GetTokenValue(item, "RefSearch"),
                Region = GetTokenValue(item, "Region"),
                Visible = GetTokenValue<bool>(item, "Visible"),
                ComponentUriAsString = GetTokenValue(item, "ComponentUriAsString"),
                RenderedComponentPresentation = GetTokenValue(item, "RenderedComponentPresentation"),
                TemplateUriAsString = GetTokenValue(item, "TemplateUriAsString"),
                PromotionID = GetTokenValue(item, "PromotionID"),
            };
            // A missing attributes token leaves jAttributes null; the fallback to an empty
            // enumerable then skips the loop instead of throwing.
            JToken jAttributes = item["Attributes".ToCamelCase()];
            foreach (JToken jAttr in jAttributes?.Children() ?? JEnumerable<JToken>.Empty)
            {
                // Each child's First token is passed on; when the attributes token is an object of
                // named properties, that is each property's value.
                Attribute attribute = Attribute.Deserialize(jAttr.First);
                // Keyed by the deserialized Name, so two attributes with the same name make
                // Dictionary.Add throw ArgumentException, and a null name throws
                // ArgumentNullException.
                result.Attributes.Add(attribute.Name, attribute);
            }
            return result;
        }
    }
}
