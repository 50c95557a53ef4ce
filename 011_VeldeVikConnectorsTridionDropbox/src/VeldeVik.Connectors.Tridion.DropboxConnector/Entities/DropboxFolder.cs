/*
 * Represents a Dropbox folder as a content folder entity; the connector attaches folder lookup and
 * child listing to this type under the name DropboxFolder.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Entities
{
	using global::Tridion.ConnectorFramework.Connector.SDK;
	using global::Tridion.ConnectorFramework.Connector.SDK.Attribute;
	using global::Tridion.ConnectorFramework.Connector.SDK.Content;
	using global::Tridion.ConnectorFramework.Contracts;

	[Schema(@"DropboxFolder", @"Dropbox Folder")]
	public class DropboxFolder : ContentFolderBase
	{
		/// <inheritdoc />
		public DropboxFolder()
		{
		}

		/// <inheritdoc />
		public DropboxFolder(IEntityIdentity identity, IEntityIdentity parentIdentity)
		{
			this.Identity = identity;
			this.ParentIdentity = parentIdentity;
		}
	}
}
