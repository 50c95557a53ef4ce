/*
 * Describes a Dropbox file as a multimedia entity, with its content type and byte size exposed as
 * schema fields.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Entities
{
    using global::Tridion.ConnectorFramework.Connector.SDK;
    using global::Tridion.ConnectorFramework.Connector.SDK.Attribute;
    using global::Tridion.ConnectorFramework.Connector.SDK.Content;
    using global::Tridion.ConnectorFramework.Contracts;

    [Schema(@"DropboxFile", @"Dropbox File")]
    public class DropboxFile : MultimediaBase
	{
        /// <inheritdoc />
        public DropboxFile()
        {
        }

        /// <inheritdoc />
        public DropboxFile(IEntityIdentity identity, IEntityIdentity parentIdentity)
        {
            this.Identity = identity;
            this.ParentIdentity = parentIdentity;
            // Marks the entity as not updatable; the parameterless constructor sets neither this
            // flag nor the identities.
            this.CanUpdate = false;
        }

        /// <inheritdoc />
        [SchemaField(false, true, @"Content Type")]
		public override string ContentType { get; set; }

		[SchemaField(false, true, @"Size")]
		public virtual long Size { get; set; }

	}
}
