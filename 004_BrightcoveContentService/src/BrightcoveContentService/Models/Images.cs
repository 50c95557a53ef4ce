using Newtonsoft.Json;
using System.Collections.Generic;

namespace Garletor.Connectors.BrightcoveContentService.Models
{
    /// <summary>
    /// Each key deserializes into an IngestImage that holds a main src plus its derivative sources.
    /// A key absent from the JSON leaves its property null. The "ultra-wide" key contains a hyphen,
    /// so UltraWide needs its explicit JsonProperty to bind.
    /// </summary>
    public class Images
    {
        /// <summary>
        /// thumbnail -- URL for the image tagged as the thumbnail of the video or null if not set
        /// This is typically a smaller image (for example, 160x90) used in menus or search results.
        /// </summary>
        [JsonProperty("thumbnail")]
        public IngestImage Thumbnail { get; set; }

        /// <summary>
        /// poster -- URL for the image tagged as the poster of the video or null if not set
        /// </summary>
        [JsonProperty("poster")]
        public IngestImage Poster{get; set;}

        /// <summary>
        /// portrait -- URL for the image tagged as the portrait of the video or null if not set
        /// </summary>
        [JsonProperty("portrait")]
        public IngestImage Portrait { get; set; }

        /// <summary>
        /// square -- URL for the image tagged as the square of the video or null if not set
        /// </summary>
        [JsonProperty("square")]
        public IngestImage Square { get; set; }

        /// <summary>
        /// wide -- URL for the image tagged as the wide of the video or null if not set
        /// </summary>
        [JsonProperty("wide")]
        public IngestImage Wide { get; set; }
        
        /// <summary>
        /// ultra-wide -- URL for the image tagged as the ultra-wide of the video or null if not set
        /// </summary>
        [JsonProperty("ultra-wide")]
        public IngestImage UltraWide { get; set; }
    }

    /// <summary>
    /// Height and Width are value types, so an absent key leaves them at 0 rather than null.
    /// </summary>
    public class ImageSource{

        /// <summary>
        /// src -- the URL of the derivative
        /// </summary>
        [JsonProperty("src")]
        public string Src;

        /// <summary>
        /// height -- the height of the image
        /// </summary>
        [JsonProperty("height")]
        public int Height;

        /// <summary>
        /// width -- the width of the image
        /// </summary>
        [JsonProperty("width")]
        public int Width;
    }

    /// <summary>
    /// Sources stays null, not empty, when the JSON has no sources key.
    /// </summary>
    public class IngestImage
    {

        /// <summary>
        /// src -- the URL of the image
        /// </summary>
        [JsonProperty("src")]
        public string Src { get; set; }


        /// <summary>
        /// sources -- a list of derivatives of this image
        /// </summary>
        [JsonProperty("sources")]
        public List<ImageSource> Sources { get; set; }
    }
}
