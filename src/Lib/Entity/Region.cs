/*
 * Pairs a region Key with its display Name, read from landsdel_key and landsdel.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Region
    {
        [JsonProperty("landsdel_key")]
        public string Key { get; set; }

        [JsonProperty("landsdel")]
        public string Name { get; set; }
    }
}
