/*
 * A brand entry from the server, with its name, a popularity flag and how many ads carry it.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Brand
    {
        [JsonProperty("ispopular")]
        public bool Popular { get; set; }

        [JsonProperty("brand")]
        public string Name { get; set; }

        [JsonProperty("num")]
        public int NumberOfAds { get; set; }
    }
}
