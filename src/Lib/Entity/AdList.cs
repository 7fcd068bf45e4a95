/*
 * Wraps a Total count and a list of ads, read from the keys total and annoncer.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lib.Entity
{
    public class AdList
    {
        [JsonProperty("total")]
        public int Total { get; set; }

        [JsonProperty("annoncer")]
        public List<Ad> Ads { get; set; }
    }
}
