/*
 * Holds technical data and a new price for a model, with property names matching those on Ad.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class ModelData
    {
        [JsonProperty("type")]
        public string Kind { get; set; }

        [JsonProperty("ccm")]
        public int CCM { get; set; }

        /// <summary>
        /// The key here is fuelkml, while Ad and RegistrationData read the same property from
        /// km_liter.
        /// </summary>
        [JsonProperty("fuelkml")]
        public double DistancePerLiter { get; set; }

        /// <summary>
        /// HorsePower is a double here but an int on Ad and RegistrationData, so copying it across
        /// needs an explicit conversion.
        /// </summary>
        [JsonProperty("hk")]
        public double HorsePower { get; set; }

        [JsonProperty("topspeed")]
        public double TopSpeed { get; set; }

        [JsonProperty("acceleration")]
        public double Acceleration { get; set; }

        [JsonProperty("new_price")]
        public double PriceNew { get; set; }
    }
}
