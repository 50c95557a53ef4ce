/*
 * Root folder of the connector, whose icon is a local image reference of type mp, served from disk
 * by DownloadBinaryService.
 */
namespace Garletor.Connectors.Tridion.DropboxConnector.Entities
{
	using global::Tridion.ConnectorFramework.Connector.SDK;
	using global::Tridion.ConnectorFramework.Connector.SDK.Content;

	public sealed class DropboxRoot : RootContentFolder
	{
		public DropboxRoot(string namespaceId, string localeId) : base(namespaceId, localeId)
		{
			this.Icon = new BinaryReference
			{
				NamespaceId = namespaceId,
				Id = "DropboxIcon.png",
				Type = "mp"
			};
		}
	}
}
