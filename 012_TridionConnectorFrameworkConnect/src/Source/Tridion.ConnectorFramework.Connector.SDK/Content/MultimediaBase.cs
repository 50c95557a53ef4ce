/*
 * Abstract base for multimedia content that adds readonly schema fields for type, size, filename
 * and binary reference. It also holds the options used when downloading media.
 */
using System.Collections.Generic;
using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.ConnectorFramework.Contracts;
using Tridion.ConnectorFramework.Contracts.Content;

namespace Tridion.ConnectorFramework.Connector.SDK.Content
{
    /// <summary>
    /// Fields declared here get the qualifier "Multimedia" and are marked non-custom, since the
    /// builder reads the qualifier from the declaring type.
    /// </summary>
    [SchemaContractQualifier("Multimedia")]
    public abstract class MultimediaBase : ContentBase, IMultimedia
    {
        [SchemaField(false, true, "Content Type")]
        public virtual string ContentType { get; set; }
        [SchemaField(false, true, "Width")]
        public virtual int Width { get; set; }
        [SchemaField(false, true, "Height")]
        public virtual int Height { get; set; }
        
        [SchemaField(false, true, "Filename")]
        public virtual string Filename { get; set; }

        [SchemaField(false, true, "Media Binary Reference")]
        public virtual IBinaryReference BinaryReference { get; set; }
        
        /// <summary>
        /// This property has no SchemaField attribute here or on a base declaration, so the schema
        /// builder leaves it out of the schema.
        /// </summary>
        public virtual IList<IMultimediaVariant> Variants { get; set; }
    }

    /// <summary>
    /// Adds a media type and maximum width and height to the binary download options.
    /// </summary>
    public class MultimediaDownloadOptions : BinaryDownloadOptions, IMultimediaDownloadOptions
    {
        public string MediaType { get; set; }
        public int MaxWidth { get; set; }
        public int MaxHeight { get; set; }
    }
}
