/*
 * Says whether IContext.Download should return an icon or a thumbnail.
 */
namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    public enum DownloadContextType
    {
        Icon,
        Thumbnail
    }
}
