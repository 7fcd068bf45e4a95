/*
 * A color option as the server returns it, with a display name and a numeric id.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Color
    {
        [JsonProperty("color")]
        public string Name { get; set; }

        [JsonProperty("id")]
        public int Id { get; set; }
    }
}
