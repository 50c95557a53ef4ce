/*
 * Two download kinds, Asset and Thumbnail, numbered 0 and 1.
 */
namespace Garletor.Connectors.DropboxContentService.Contracts.Models
{
	public enum DownloadContextType
	{
		Asset,
		Thumbnail
	}
}
