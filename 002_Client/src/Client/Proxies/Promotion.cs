/*
 * Promotion turns a promotion JSON token into an object and uses its dates to decide whether to
 * build a plain Promotion or the Experiment subtype. Scalar fields are read after the instance is
 * chosen, so both kinds share one filling path. Each nested item goes through Item.Deserialize.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class Promotion : ProxyObject
    {
        public string PromotionId { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string InstanceId { get; set; }
        public string Slogan { get; set; }
        public int PromotionRank { get; set; }
        public string Type { get; set; }
        public List<Item> Items { get; set; }
        public List<string> Regions { get; set; }
        public bool Visible { get; set; }
        public string Region { get; set; }
        public string PublicationTargetId { get; set; }
        public string RegionsAsString { get; set; }

        public Promotion()
        {
            Items = new List<Item>();
            Regions = new List<string>();
        }

        public static Promotion Deserialize(JToken promotion)
        {
            // Example: a token with both StartDate and EndDate yields an Experiment holding both.
            // A token with only StartDate, or with neither, yields a plain Promotion, and any date
            // that was read is dropped. The DateTimeOffset constructor takes its offset from the
            // DateTime's Kind, so a UTC value gets a zero offset and a local or unspecified one
            // gets the machine's local offset.
            DateTime? startDate = GetTokenValue<DateTime?>(promotion, "StartDate");
            DateTime? endDate = GetTokenValue<DateTime?>(promotion, "EndDate");
            // create an experiment when there is a start and end date.  Otherwise, Promotion.
            Promotion result = !startDate.HasValue || !endDate.HasValue ? new Promotion() : new Experiment
            {
                StartDate = new DateTimeOffset(startDate.Value),
                EndDate = new DateTimeOffset(endDate.Value),
            };
            result.PromotionId = GetTokenValue(promotion, "PromotionId");
            result.Name = GetTokenValue(promotion, "Name");
            result.Title = GetTokenValue(promotion, "Title");
            result.InstanceId = GetTokenValue(promotion, "InstanceId");
            result.Slogan = GetTokenValue(promotion, "Slogan");
            result.PromotionRank = GetTokenValue<int>(promotion, "PromotionRank");
            result.Type = GetTokenValue(promotion, "Type");
            result.Visible = GetTokenValue<bool>(promotion, "Visible");
            result.Region = GetTokenValue(promotion, "Region");
            result.PublicationTargetId = GetTokenValue(promotion, "PublicationTargetId");
            result.RegionsAsString = GetTokenValue(promotion, "RegionsAsString");
            // Each item entry is deserialized and appended in order. Regions below is copied as
            // plain values into the list the constructor made.
            AddTokenValues(promotion, "Items", token =>
            {
                result.Items.Add(Item.Deserialize(token));
            });
            AddTokenValues(promotion, "Regions", result.Regions);
            return result;
        }
    }
}
