/*
 * A user account as exchanged with the service, plus display helpers built on its fields. The raw
 * "latlng" string is parsed once into a cached Coordinate, and Latitude and Longitude are
 * formatted from that. GetSellerName and GetAddress join the name, address and phone fields into
 * newline-separated text, grouping phone digits in pairs.
 */
using System;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class User
    {
        [JsonProperty("id")]
        public int Id { get; set; }

        [JsonProperty("dealer")]
        public bool Dealer { get; set; }
        
        [JsonProperty("dealerishighlighted")]
        public bool DealerIsHighlighted { get; set; }
        
        [JsonProperty("cvrnr")]
        public string CVR { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }
        
        [JsonProperty("name")]
        public string FirstName { get; set; }
        
        [JsonProperty("lastname")]
        public string LastName { get; set; }
        
        [JsonProperty("address")]
        public string Address { get; set; }
        
        [JsonProperty("postalnumber")]
        public string Zip { get; set; }

        [JsonProperty("city")]
        public string City { get; set; }

        [JsonProperty("tlf1")]
        public string PhoneNumber { get; set; }
        [JsonProperty("tlf2")]
        public string PhoneNumberSecond { get; set; }

        [JsonProperty("mctcnumber")]
        public string MembershipNumber { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }
        
        [JsonProperty("homepage")]
        public string Link { get; set; }

        [JsonProperty("latlng")]
        public string LatitudeLongitude { get; set; }

        /// <summary>
        /// Serialized with every other JsonProperty field, so it is sent in the body when
        /// UserService.Create posts the user.
        /// </summary>
        [JsonProperty("password")]
        public string Password { get; set; }


        /// <summary>
        /// Overwritten with "createuser" by UserService.Create just before posting.
        /// </summary>
        [JsonProperty("referer")] 
        public string RefererCode { get; set; }

        /// <summary>
        /// A dealer counts as approved only when the first phone number is non-empty; the second
        /// number is not consulted.
        /// </summary>
        [JsonIgnore]
        public bool IsApprovedDealer
        {
            get
            {
                return Dealer && !string.IsNullOrEmpty(PhoneNumber);
            }
        }

        /// <summary>
        /// ToString follows the current culture, so a comma decimal separator is swapped for a dot.
        /// Without coordinates, both Latitude and Longitude return an empty string.
        /// </summary>
        [JsonIgnore]
        public string Latitude => this.Coordinate.HasCoordinates ? this.Coordinate.Latitude.Value.ToString().Replace(",",".") : string.Empty;

        [JsonIgnore]
        public string Longitude => this.Coordinate.HasCoordinates ? this.Coordinate.Longitude.Value.ToString().Replace(",", ".") : string.Empty;


        /// <summary>
        /// Cache behind Coordinate. Once built it is never rebuilt, so later changes to
        /// LatitudeLongitude are not reflected.
        /// </summary>
        [JsonIgnore]
        private Coordinate mCoordinate { get; set; }
        [JsonIgnore]
        public Coordinate Coordinate
        {
            get
            {
                // An empty or null LatitudeLongitude still yields a non-null Coordinate with no
                // values set.
                if (mCoordinate == null)
                {
                    mCoordinate = new Coordinate();
                    if (!string.IsNullOrEmpty(LatitudeLongitude))
                    {
                        try
                        {
                            // Splits at the first comma only, so "55.6,12.5" gives 55.6 and 12.5.
                            // A string without a comma gives one part and leaves both values
                            // unset.
                            var coordinates = LatitudeLongitude.Split(new char[] { ',' }, 2);
                            if (coordinates.Length == 2)
                            {
                                var latitude = coordinates[0];
                                var longitude = coordinates[1];
                                // The invariant culture makes the dot the decimal point whatever
                                // the device locale is.
                                mCoordinate.Latitude = double.Parse(latitude, CultureInfo.InvariantCulture);
                                mCoordinate.Longitude = double.Parse(longitude, CultureInfo.InvariantCulture);
                            }
                        
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            // If the latitude parsed but the longitude failed, this discards the
                            // half-filled result. A bad value therefore always ends as an empty
                            // Coordinate.
                            mCoordinate = new Coordinate();
                        }
                    }
                }
                return mCoordinate;

            }

        }

        /// <summary>
        /// Dealers show only the first name. Others get first and last name on separate lines, so
        /// "A" and "B" give "A", a newline, then "B". Either part may be missing without leaving a
        /// blank line.
        /// </summary>
        public string GetSellerName()
        {
            var text = string.Empty;
            if (!string.IsNullOrEmpty(FirstName))
            {
                text += FirstName;
            }
            if (this.Dealer)
            {
                return text;
            }
            if (!string.IsNullOrEmpty(this.LastName))
            {
                if (!string.IsNullOrEmpty(this.FirstName))
                {
                    text += Environment.NewLine;
                }
                text += this.LastName;
            }
            return text;
        }

        /// <summary>
        /// Builds up to five lines: the street address, the zip and city, then each phone number as
        /// "Tlf. " followed by its digits. A newline is added only when text already precedes the
        /// part.
        /// </summary>
        public string GetAddress()
        {
            var text = string.Empty;
            if (!string.IsNullOrEmpty(this.Address))
            {
                text += this.Address;
            }
            if (!string.IsNullOrEmpty(this.Zip))
            {
                if (!string.IsNullOrEmpty(text))
                {
                    text += Environment.NewLine;
                }
                text += this.Zip;
            }
            // With both zip and city set they share one line, joined by a single space after the
            // zip.
            if (!string.IsNullOrEmpty(this.City))
            {
                // With no zip, the city goes on its own line below any address.
                if (string.IsNullOrEmpty(this.Zip))
                {
                    if (!string.IsNullOrEmpty(text))
                        text += Environment.NewLine;
                }
                else
                {
                    text += " ";
                }
                text += this.City;
            }
			if (!string.IsNullOrEmpty(this.PhoneNumber))
			{
                if (!string.IsNullOrEmpty(text))
                {
                    text += Environment.NewLine;
                }
                // Strips spaces, then walks the characters. Before each one it adds a space when
                // the text so far is non-empty and its length plus one is a multiple of 3.
                // Inserted spaces count toward that length, so digits come out in pairs:
                // "12345678" becomes "12 34 56 78", and "123" becomes "12 3".
                var formattedNumber = PhoneNumber.Replace(" ", "").ToCharArray().Aggregate("", (result, c) => 
                                     result = result + (!string.IsNullOrEmpty(result) && (result.Length + 1) % 3 == 0 ? " " : "") + c);
                if (formattedNumber != null)
                    text += string.Format("Tlf. {0}", formattedNumber);
			}
			if (!string.IsNullOrEmpty(this.PhoneNumberSecond))
			{
				if (!string.IsNullOrEmpty(text))
				{
					text += Environment.NewLine;
				}
                // Same pairing as the first number, placed on its own line.
                var formattedNumber = PhoneNumberSecond.Replace(" ", "").ToCharArray().Aggregate("", (result, c) =>
                                     result = result + (!string.IsNullOrEmpty(result) && (result.Length + 1) % 3 == 0 ? " " : "") + c);
                if (formattedNumber != null)
                    text += string.Format("Tlf. {0}", formattedNumber);
			}

            return text;

        }
    }
}
