/*
 * Models one listing as it travels as JSON through Newtonsoft.Json. Each property is bound by the
 * key in its JsonProperty attribute, so a C# property can be renamed safely, but changing a key
 * string breaks reading and writing of that field. Keys missing from the payload leave defaults:
 * 0, false, or null for strings, lists and Seller. The class also inherits whatever Referer
 * declares. GetPrice is its only behaviour and reads Price alone.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Ad : Referer
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("active")]
        public bool Active { get; set; }

        [JsonProperty("ishighlighted")]
        public bool IsHighlighted { get; set; }

        [JsonProperty("is_subscripted")]
        public bool IsSubscribed { get; set; }

        /// <summary>
        /// Create, RunsOut, LastView and Sold are kept as the raw strings from the payload, and
        /// nothing here parses them into dates.
        /// </summary>
        [JsonProperty("createdate")]
        public string Create { get; set; }

        [JsonProperty("outrundate")]
        public string RunsOut { get; set; }

        [JsonProperty("views")]
        public int Views { get; set; }

        [JsonProperty("lastview")]
        public string LastView { get; set; }

        [JsonProperty("issold")]
        public bool IsSold { get; set; }

        [JsonProperty("solddate")]
        public string Sold { get; set; }

        [JsonProperty("regnr")]
        public string RegistrationNumber { get; set; }

        [JsonProperty("stelnr")]
        public string VIN { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }

        [JsonProperty("modelyear")]
        public int ModelYear { get; set; }

        [JsonProperty("productionyear")]
        public int ProductionYear { get; set; }

        [JsonProperty("variant")]
        public string Variant { get; set; }

        /// <summary>
        /// Distance is a double, unlike the integer ServiceRecordKilometers, so fractional values
        /// survive a round trip.
        /// </summary>
        [JsonProperty("km")]
        public double Distance { get; set; }

        [JsonProperty("year")]
        public int Year { get; set; }

        [JsonProperty("ccm")]
        public int CCM { get; set; }

        [JsonProperty("hk")]
        public int HorsePower { get; set; }

        [JsonProperty("km_liter")]
        public double DistancePerLiter { get; set; }

        [JsonProperty("topspeed")]
        public double TopSpeed { get; set; }

        [JsonProperty("acceleration")]
        public double Acceleration { get; set; }

        [JsonProperty("color")]
        public int Color { get; set; }

        /// <summary>
        /// The registration date arrives as three separate integers, and each part is 0 when its
        /// key is absent; the same split holds for the Certified fields.
        /// </summary>
        [JsonProperty("reg_year")]
        public int RegistrationYear { get; set; }

        [JsonProperty("reg_month")]
        public int RegistrationMonth { get; set; }

        [JsonProperty("reg_day")]
        public int RegistrationDay { get; set; }

        [JsonProperty("syn_year")]
        public int CertifiedYear { get; set; }

        [JsonProperty("syn_month")]
        public int CertifiedMonth { get; set; }

        [JsonProperty("syn_day")]
        public int CertifiedDay { get; set; }

        [JsonProperty("nysyn")]
        public int NewlyCertified { get; set; }

        [JsonProperty("service_book")]
        public string ServiceRecord { get; set; }

        [JsonProperty("service_km")]
        public int ServiceRecordKilometers { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("full_description")]
        public string FullDescription { get; set; }

        [JsonProperty("weight_tax")]
        public double TaxWeight { get; set; }

        [JsonProperty("new_price")]
        public double PriceNew { get; set; }

        [JsonProperty("price")]
        public double Price { get; set; }

        /// <summary>
        /// Prices of 100 or more are formatted with N0 for the current culture and get ",-"
        /// appended; for example 1234.6 in an en-US culture rounds to "1,235,-". Anything below
        /// 100, including 0 when the key is absent, returns the fixed fallback text instead.
        /// </summary>
        public string GetPrice()
        {
            if (Price >= 100) return $"{Price.ToString("N0")},-";
            else return "Ring for pris";

        }
        /// <summary>
        /// Duty is a plain int, so values other than the two CarDuty constants are stored without
        /// complaint.
        /// </summary>
        [JsonProperty("afgift")]
        public int Duty { get; set; }

        /// <summary>
        /// Values of Duty: Has (1) means the price is without Danish registration duty.
        /// </summary>
        public static class CarDuty
        {
            public const int None = 0;
            public const int Has = 1;
        }

        [JsonProperty("type")]
        public string Kind { get; set; }

        /// <summary>
        /// Seller is deserialized as a nested User object from parent_user and stays null when that
        /// key is absent.
        /// </summary>
        [JsonProperty("parent_user")]
        public User Seller { get; set; }

        /// <summary>
        /// Images and Accessories stay null rather than empty when their keys are missing, so
        /// callers must check for null before iterating.
        /// </summary>
        [JsonProperty("images")]
        public List<Image> Images { get; set; }

        [JsonProperty("accessories")]
        public List<int> Accessories { get; set; }

        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }
    }
}
