/*
 * Kinds of content entity in the connector: playlist or video.
 */
namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    public enum EntityType
    {
        Playlist,
        Video
    }
}
