/*
 * Describes one ad image by Id, the id of its parent ad and six URL-or-path strings at different
 * sizes. The hyphenated thumbnail keys cannot be C# names, so the attributes map them onto
 * PascalCase properties.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Image
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("parent_annonce_id")]
        public int ParentAdId { get; set; }

        [JsonProperty("large")]
        public string Large { get; set; }

        [JsonProperty("medium")]
        public string Medium { get; set; }

        [JsonProperty("small")]
        public string Small { get; set; }

        [JsonProperty("thumbnail-large")]
        public string ThumbnailLarge { get; set; }

        [JsonProperty("thumbnail-medium")]
        public string ThumbnailMedium { get; set; }

        [JsonProperty("thumbnail-small")]
        public string ThumbnailSmall { get; set; }

        /// <summary>
        /// JsonIgnore keeps FilePath out of serialization in both directions, so it holds local
        /// data only and is never filled from a server payload.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; set; }
    }
}
