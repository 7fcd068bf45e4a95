/*
 * Request body that carries a user id and CKey on top of Referer's members.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class AdCreate : Referer
    {
        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }
    }
}
