/*
 * Accessory as the server lists it: a numeric id paired with its display text.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Accessory
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("text")]
        public string Name { get; set; }
    }
}
