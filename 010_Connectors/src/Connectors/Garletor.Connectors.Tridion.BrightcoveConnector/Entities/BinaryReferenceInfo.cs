namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    /// <summary>
    /// The BinaryReferenceInfo entity.
    /// </summary>
    public class BinaryReferenceInfo
    {
        /// <summary>
        /// Gets and sets the ContentType.
        /// </summary>
        public string ContentType { get; set; }

        /// <summary>
        /// Gets and sets the EntityType.
        /// </summary>
        public string EntityType { get; set; }
    }
}
