/*
 * Image kinds; GetImageFields writes these names into ImageField.Type.
 */
namespace Garletor.Connectors.Tridion.BrightcoveConnector.Entities
{
    public enum ImageType
    {
        Thumbnail,
        Poster,
        Portrait,
        Square,
        Wide,
        UltraWide
    }
}
