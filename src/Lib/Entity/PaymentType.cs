/*
 * Describes one payment option: its Id, a number of Weeks, a Price and a Description.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class PaymentType
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("weeks")]
        public int Weeks { get; set; }

        [JsonProperty("price")]
        public double Price { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }
    }
}
