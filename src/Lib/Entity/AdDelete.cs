/*
 * Request body that names an ad by Id for one user, identified by UserId and CKey.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class AdDelete : Referer
    {
        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
