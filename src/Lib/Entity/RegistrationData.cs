/*
 * Holds vehicle details returned for a registration lookup. Its JSON keys match the ones on Ad, so
 * the values can be copied field by field. Keys missing from the payload leave ints at 0, doubles
 * at 0.0 and strings at null.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class RegistrationData
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("year")]
        public int Year { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("regnr")]
        public string RegistrationNumber { get; set; }

        [JsonProperty("stelnr")]
        public string VIN { get; set; }

        /// <summary>
        /// The certification date comes as three integers, and each one is 0 when absent, so a date
        /// built from them has to check for zeros first.
        /// </summary>
        [JsonProperty("syn_year")]
        public int CertifiedYear { get; set; }

        [JsonProperty("syn_month")]
        public int CertifiedMonth { get; set; }

        [JsonProperty("syn_day")]
        public int CertifiedDay { get; set; }

        /// <summary>
        /// The registration date is split the same way, and a missing part is likewise 0, not null.
        /// </summary>
        [JsonProperty("reg_year")]
        public int RegistrationYear { get; set; }

        [JsonProperty("reg_month")]
        public int RegistrationMonth { get; set; }

        [JsonProperty("reg_day")]
        public int RegistrationDay { get; set; }

        [JsonProperty("type")]
        public string Kind { get; set; }

        /// <summary>
        /// These performance fields use the same keys and types as Ad, including an integer
        /// HorsePower, so they copy across without conversion.
        /// </summary>
        [JsonProperty("ccm")]
        public int CCM { get; set; }

        [JsonProperty("km_liter")]
        public double DistancePerLiter { get; set; }

        [JsonProperty("hk")]
        public int HorsePower { get; set; }

        [JsonProperty("topspeed")]
        public double TopSpeed { get; set; }

        [JsonProperty("acceleration")]
        public double Acceleration { get; set; }

        [JsonProperty("new_price")]
        public double PriceNew { get; set; }
    }
}
