/*
 * Request body for a password reset, carrying only the email and the inherited referer code.
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class ForgotPassword : Referer
    {
        [JsonProperty("email")]
        public string Email { get; set; }
    }
}
