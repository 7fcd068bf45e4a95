/*
 * Request body asking for one user's ads, with sort field, direction and page index sent under
 * short keys.
 */
using System;
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class MyAds : Referer
    {
        /// <summary>
        /// The defaults send empty strings for ot and or, not null, and 0 for p, so a new instance
        /// serializes with every key filled.
        /// </summary>
        public MyAds()
        {
            this.Sort = "";
            this.Descending = "";
            this.Index = 0;
        }

        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }

        [JsonProperty("ot")]
        public string Sort { get; set; }

        [JsonProperty("or")]
        public string Descending { get; set; }

        [JsonProperty("p")]
        public int Index { get; set; }
    }
}
