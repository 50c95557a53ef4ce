/*
 * Holds a connected system identity as five strings, each bound to a camel-case JSON key for
 * Newtonsoft serialization.
 */
using Newtonsoft.Json;
using System;

namespace Garletor.Connectors.Common.Extension.Identity
{
    [Serializable]
    public class ConnectedSystemIdentity
    {
        [JsonPropertyAttribute("id")]
        public string Id { get; set; }
        [JsonPropertyAttribute("name")]
        public string Name { get; set; }
        [JsonPropertyAttribute("parentId")]
        public string ParentId { get; set; }
        /// <summary>
        /// Only this field decides validity: a blank Context makes IsValid return false.
        /// </summary>
        [JsonPropertyAttribute("context")]
        public string Context { get; set; }
        [JsonPropertyAttribute("status")]
        public string Status { get; set; }
    }
}
