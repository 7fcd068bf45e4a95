/*
 * Holds a list of ads read from the single key annonce.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Lib.Entity
{
    public class FavoriteList
    {
        [JsonProperty("annonce")]
        public List<Ad> Favorites { get; set; }
    }
}
