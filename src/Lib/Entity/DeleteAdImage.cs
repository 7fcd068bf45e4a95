/*
 * Request body naming one image of one ad for a user. Note that AdId is sent under the key id and
 * ImageId under imageid.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class DeleteAdImage : Referer
    {
        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }

        [JsonProperty("imageid")]
        public int ImageId { get; set; }

        [JsonProperty("id")]
        public int AdId { get; set; }
    }
}
