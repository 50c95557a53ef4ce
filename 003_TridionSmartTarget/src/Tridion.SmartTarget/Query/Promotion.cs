using System;
using System.Collections.Generic;
using System.Linq;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     A Promotion matched by a query: its Items and the Regions it triggers in.
    /// </summary>
    public class Promotion
    {
        public Promotion(string promotionId, string instanceId, string name, string title, string slogan, IEnumerable<string> regions,
                         bool visible, IEnumerable<Item> items)
        {
            PromotionId = promotionId;
            InstanceId = instanceId;
            Name = name;
            Title = title;
            Slogan = slogan;
            Regions = regions != null ? regions.ToList() : new List<string>();
            Visible = visible;
            Items = items != null ? items.ToList() : new List<Item>();
        }

        public string PromotionId { get; protected set; }

        public string InstanceId { get; protected set; }

        public string Name { get; protected set; }

        public string Title { get; protected set; }

        public string Slogan { get; protected set; }

        public List<string> Regions { get; protected set; }

        public bool Visible { get; set; }

        public List<Item> Items { get; protected set; }

        /// <summary>
        ///     True when the Promotion triggers in the Region (every Region when none is named).
        /// </summary>
        public bool SupportsRegion(string region)
        {
            return string.IsNullOrEmpty(region) || Regions.Any(r => string.Equals(r, region, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        ///     A copy of the Promotion with copies of its Items.
        /// </summary>
        public object Clone()
        {
            var clone = (Promotion)MemberwiseClone();
            clone.Regions = new List<string>(Regions);
            clone.Items = Items.Select(item => item.Clone()).ToList();
            return clone;
        }
    }
}
