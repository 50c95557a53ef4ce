namespace Garletor.Connectors.DropboxContentService.Contracts.Content
{
	/// <summary>
	/// Content service of the OAuth2 (code and refresh token) mode.
	/// </summary>
	public interface IDropboxDefaultContentService : IDropboxContentService
	{
	}
}
