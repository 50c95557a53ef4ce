/*
 * Holds a text and URL pair as a value object whose two string properties are marked as schema
 * fields; BrightcoveVideo carries one in its Link field.
 */
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.Remoting.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    public class Link : IValueObject
    {
        /// <summary>
        /// The Text.
        /// </summary>
        [SchemaField(false, true, "Text")]
        public virtual string Text { get; set; }

        /// <summary>
        /// The Url.
        /// </summary>
        [SchemaField(false, true, "Url")]
        public virtual string Url { get; set; }
    }
}
