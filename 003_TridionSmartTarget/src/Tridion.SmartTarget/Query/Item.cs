/*
 * Holds one matched Component Presentation: its identifiers, its Region and Promotion, and its
 * attributes keyed by name. Clone makes a shallow copy with its own attribute dictionary. Adding
 * or removing keys on the copy leaves the original untouched, but the Attribute objects and TcmUri
 * values stay shared.
 */
using System.Collections.Generic;
using Tridion.SmartTarget.Utils;

namespace Tridion.SmartTarget.Query
{
    /// <summary>
    ///     A Component Presentation matched by a query.
    /// </summary>
    public class Item
    {
        public Item(string id, string promotionId, string region, TcmUri componentUri, TcmUri templateUri, string renderedContent,
                    Dictionary<string, Attribute> attributes)
        {
            Id = id;
            PromotionId = promotionId;
            Region = region;
            ComponentUri = componentUri;
            TemplateUri = templateUri;
            // A null argument becomes an empty dictionary, so callers can enumerate Attributes
            // right after construction without a null check.
            Attributes = attributes ?? new Dictionary<string, Attribute>();
        }

        public string Id { get; protected set; }

        public string PromotionId { get; set; }

        public string Region { get; set; }

        public bool Visible { get; set; }

        public TcmUri ComponentUri { get; protected set; }

        public TcmUri TemplateUri { get; protected set; }

        /// <summary>
        /// Null when there is no ComponentUri; otherwise the tcm:pub-item text, which omits the
        /// type for Components.
        /// </summary>
        public string ComponentUriAsString => ComponentUri?.ToString();

        public string TemplateUriAsString => TemplateUri?.ToString();

        public Dictionary<string, Attribute> Attributes { get; protected set; }

        internal Item Clone()
        {
            var clone = (Item)MemberwiseClone();
            clone.Attributes = new Dictionary<string, Attribute>(Attributes);
            return clone;
        }
    }
}
