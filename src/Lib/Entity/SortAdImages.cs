/*
 * Request body giving the new image order for one ad of one user.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lib.Entity
{
    public class SortAdImages : Referer
    {
        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }

        [JsonProperty("id")]
        public int AdId { get; set; }

        /// <summary>
        /// The image ids are serialized under sortorder in list order, so the position of each id
        /// in ImageIds is the order that gets sent.
        /// </summary>
        [JsonProperty("sortorder")]
        public List<int> ImageIds { get; set; }
    }
}
