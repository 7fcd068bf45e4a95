/*
 * Request body for a message about an ad, carrying the sender's name, phone, email and comment
 * text.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Message : Referer
    {
        [JsonProperty("userid")]
        public int UserId { get; set; }

        /// <summary>
        /// AdId is serialized under the key id, not under a key with "ad" in it.
        /// </summary>
        [JsonProperty("id")]
        public int AdId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("phone")]
        public string Phone { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// SendCopy is an int, so the JSON carries a number, not true or false.
        /// </summary>
        [JsonProperty("sendcopy")]
        public int SendCopy { get; set; }

        [JsonProperty("comment")]
        public string Comment { get; set; }
    }
}
