/*
 * ResultSet is the parsed response of a query. Deserialize parses the JSON text, fills promotions,
 * items and attribute types from their arrays through each type's Deserialize, and reads the total
 * item count.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class ResultSet : ProxyObject
    {
        public List<Promotion> Promotions { get; set; }
        public List<Item> Items { get; set; }
        public List<AttributeType> AttributeTypes { get; set; }
        public int ItemsTotalCount { get; set; }

        public ResultSet()
        {
            Promotions = new List<Promotion>();
            Items = new List<Item>();
            AttributeTypes = new List<AttributeType>();
        }

        /// <summary>
        /// A new instance on each access, so a caller that adds to its lists cannot change the
        /// empty result another caller gets.
        /// </summary>
        internal static ResultSet Empty => new ResultSet();

        public static ResultSet Deserialize(string json)
        {
            ResultSet result = new ResultSet();
            // JObject.Parse throws a JsonReaderException when the text is not valid JSON or its
            // root is not an object.
            JObject response = JObject.Parse(json);
            AddTokenValues(response, "Promotions", token =>
            {
                result.Promotions.Add(Promotion.Deserialize(token));
            });
            AddTokenValues(response, "Items", token =>
            {
                result.Items.Add(Item.Deserialize(token));
            });
            AddTokenValues(response, "AttributeTypes", token =>
            {
                result.AttributeTypes.Add(AttributeType.Deserialize(token));
            });
            result.ItemsTotalCount = GetTokenValue<int>(response, "ItemsTotalCount");
            return result;
        }
    }
}
