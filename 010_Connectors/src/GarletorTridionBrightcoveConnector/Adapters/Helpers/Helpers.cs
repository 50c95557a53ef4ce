/*
 * Fixed folder ids; Mapper uses MediaId and PlaylistId as parent folder ids.
 */
namespace Garletor.Connectors.Tridion.BrightcoveConnector.Helpers
{
    public static class Constants
    {
        public const string MediaId = "Media";

        public const string PlayerId = "Players";

        public const string PlaylistId = "Playlists";

        public const string RootId = "root";
    }
}
