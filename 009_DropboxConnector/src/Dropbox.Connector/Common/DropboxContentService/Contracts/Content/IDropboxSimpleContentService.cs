namespace Garletor.Connectors.DropboxContentService.Contracts.Content
{
	/// <summary>
	/// Content service of the developer-token mode.
	/// </summary>
	public interface IDropboxSimpleContentService : IDropboxContentService
	{
	}
}
