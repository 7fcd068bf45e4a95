/*
 * Login request body; the username travels under the JSON key "email", not "username".
 */
using Newtonsoft.Json;

namespace Lib.Entity
{
    public class Login : Referer
    {
        [JsonProperty("email")]
        public string Username { get; set; }

        [JsonProperty("password")]
        public string Password { get; set; }
    }
}
