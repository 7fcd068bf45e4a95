/*
 * Request bodies sent to the one service endpoint. Every class here derives from Referer, whose
 * "referer" code tells the server which operation to run. Each subclass adds the fields that
 * operation reads. The service methods fill in the code just before posting, so callers only set
 * the other fields.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class City : Referer
    {
        [JsonProperty("postalnumber")]
        public int Zip { get; set; }

        [JsonProperty("city")]
        public string Name { get; set; }
    }

    /// <summary>
    /// The base request shape. Service methods that take one of these objects overwrite its
    /// RefererCode before posting, so a value the caller set is replaced.
    /// </summary>
    public class Referer
    {
        [JsonProperty("referer")]
        public string RefererCode { get; set; }
    }
    public class ActiveReferer : Referer
    {
        [JsonProperty("isactive")]
        public bool Active { get; set; }
    }
    public class AdReferer : Referer
    {
        [JsonProperty("id")]
        public int Id { get; set; }
    }
    /// <summary>
    /// Inherits the isactive flag, so a models request carries referer, isactive and brand
    /// together.
    /// </summary>
    public class BrandReferer : ActiveReferer
    {
        [JsonProperty("brand")] 
        public string Brand { get; set; }
    }
    public class BasicInfoReferer : Referer
    {
        [JsonProperty("year")]
        public int Year { get; set; }

        [JsonProperty("brand")]
        public string Brand { get; set; }

        [JsonProperty("model")]
        public string Model { get; set; }
    }

    /// <summary>
    /// Used for listing, adding and removing favorites alike; only the referer code differs between
    /// those calls.
    /// </summary>
    public class FavoriteReferer : Referer
    {
        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }

        [JsonProperty("id")]
        public int AdId { get; set; }
    }
    /// <summary>
    /// Pairs the user id and key with an ad id and a registration number, all packed by
    /// AdService.GetDataFromRegisterId.
    /// </summary>
    public class RegistrationIdReferer : Referer
    {
        [JsonProperty("userid")]
        public int UserId { get; set; }

        [JsonProperty("cKey")]
        public string CKey { get; set; }

        [JsonProperty("regnr")]
        public string RegistrationId { get; set; }
      
        [JsonProperty("id")]
        public int AdId { get; set; }
    }
}
