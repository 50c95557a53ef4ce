/*
 * Holds TcmUri, the parsed form of a URI token with a namespace and four numeric parts, and
 * TriggerTypes, a list holder for TriggerType entries.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace Garletor.Web.Experience.Client.Proxies
{
    public class TcmUri : ProxyObject
    {
        public string Namespace { get; set; }
        public int PublicationId { get; set; }
        public int ItemId { get; set; }
        public int ItemType { get; set; }
        public int Version { get; set; }

        /// <summary>
        /// Returns null for a null token, so Item keeps a null ComponentUri or TemplateUri when
        /// that field is absent. When GetTokenValue gives no namespace, "tcm" is used.
        /// </summary>
        internal static TcmUri Deserialize(JToken uri)
        {
            if (uri == null) return null;
            return new TcmUri
            {
                Namespace = GetTokenValue(uri, "Namespace") ?? "tcm",
                PublicationId = GetTokenValue<int>(uri, "PublicationId"),
                ItemId = GetTokenValue<int>(uri, "ItemId"),
                ItemType = GetTokenValue<int>(uri, "ItemType"),
                Version = GetTokenValue<int>(uri, "Version")
            };
        }
    }

    public class TriggerTypes : ProxyObject
    {
        public List<TriggerType> Triggers { get; set; }

        public TriggerTypes()
        {
            // Created empty so callers can add triggers without a null check.
            Triggers = new List<TriggerType>();
        }
    }
}
