/*
 * Search filters posted to the service under short JSON keys. The constructor sets defaults that
 * leave each range wide open.
 */
using System;
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Search : Referer
    {
        /// <summary>
        /// Start bounds stay at 0 and the upper bounds are set wide. A fresh Search covers years
        /// 1900 through one year past the current year, up to 999999 km, 9999 ccm, 9999 hp and a
        /// price of 9999999. Results default to date order, descending.
        /// </summary>
        public Search()
        {
            var now = DateTime.Today;
            this.YearStart = 1900;
            // DateTime.Today is local, so the end year follows the device's local date.
            this.YearEnd = now.AddYears(1).Year;
            this.DistanceEnd = 999999;
            this.CCMEnd = 9999;
            this.HPEnd = 9999;
            this.PriceEnd = 9999999;
            this.Sort = "date";
            this.Descending = "desc";
        }

        [JsonProperty("d")]
        public string Dealer { get; set; }

        [JsonProperty("t")]
        public string Kind { get; set; }

        [JsonProperty("mk")]
        public string Brand { get; set; }

        [JsonProperty("mo")]
        public string Model { get; set; }

        [JsonProperty("ys")]
        public int YearStart { get; set; }

        [JsonProperty("ye")]
        public int YearEnd { get; set; }

        [JsonProperty("kms")]
        public int DistanceStart { get; set; }

        [JsonProperty("kme")]
        public int DistanceEnd { get; set; }

        [JsonProperty("ccms")]
        public int CCMStart { get; set; }

        [JsonProperty("ccme")]
        public int CCMEnd { get; set; }

        [JsonProperty("hks")]
        public int HPStart { get; set; }

        [JsonProperty("hke")]
        public int HPEnd { get; set; }

        [JsonProperty("ps")]
        public int PriceStart { get; set; }

        [JsonProperty("pe")]
        public int PriceEnd { get; set; }

        [JsonProperty("afg")]
        public string Fee { get; set; }

        [JsonProperty("col")]
        public int Color { get; set; }

        [JsonProperty("per")]
        public int CreationDate { get; set; }

        [JsonProperty("pics")]
        public bool HasPhotos { get; set; }

        [JsonProperty("syn")]
        public bool IsCertified { get; set; }

        [JsonProperty("ser")]
        public bool HasServiceRecord { get; set; }

        [JsonProperty("key")]
        public string FreeText { get; set; }

        [JsonProperty("area")]
        public string Area { get; set; }

        /// <summary>
        /// Left null unless set. Post serializes with default settings, so an unset array goes out
        /// as a JSON null, as do unset strings such as Brand or FreeText.
        /// </summary>
        [JsonProperty("u")]
        public int[] Accessories { get; set; }

        [JsonProperty("ot")]
        public string Sort { get; set; }

        /// <summary>
        /// Despite its name this is a string, not a bool; the default sends "desc".
        /// </summary>
        [JsonProperty("or")]
        public string Descending { get; set; }
        [JsonProperty("did")]
        public int DealerId { get; set; }

        /// <summary>
        /// Not set by the constructor, so it is 0 unless the caller changes it.
        /// </summary>
        [JsonProperty("p")]
        public int Index { get; set; }
    }
}
