/*
 * A model entry as returned for a brand. It holds the brand and model names, a popularity flag and
 * the number of ads. Brand repeats the parent's name, so each entry stands alone.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Model
    {
        [JsonProperty("ispopular")]
        public bool Popular { get; set; }
        
        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("model")]
        public string Name { get; set; }

        [JsonProperty("num")]
        public int NumberOfAds { get; set; }
    }
}
