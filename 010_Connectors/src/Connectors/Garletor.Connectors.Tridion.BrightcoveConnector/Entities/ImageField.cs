using Tridion.ConnectorFramework.Connector.SDK.Attribute;
using Tridion.Remoting.Contracts;

namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary> 
    /// The ImageField class.
    /// </summary>
    public class ImageField : IValueObject
    {
        #region Fields

        /// <summary>
        /// The Type.
        /// </summary>
        [SchemaField(false, true, "Type")]
        public virtual string Type { get; set; }

        /// <summary>
        /// The Src.
        /// </summary>
        [SchemaField(false, true, "Src")]
        public virtual string Src { get; set; }

        /// <summary>
        /// The Width.
        /// </summary>
        [SchemaField(false, true, "Width")]
        public virtual int? Width { get; set; }

        /// <summary>
        /// The Height.
        /// </summary>
        [SchemaField(false, true, "Height")]
        public virtual int? Height { get; set; }

        #endregion
    }
}
