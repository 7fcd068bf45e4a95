/*
 * Describes one kind entry; Id is read from groupid, Name from type and Description from
 * type_text.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Kind
    {
        [JsonProperty("groupid")]
        public int Id { get; set; }

        [JsonProperty("type")]
        public string Name { get; set; }

        [JsonProperty("type_text")]
        public string Description { get; set; }
    }
}
