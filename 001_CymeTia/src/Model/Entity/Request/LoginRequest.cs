/*
 * Login body whose JsonProperty names equal the property names, so the serialized keys stay phone
 * and password.
 */
using Newtonsoft.Json;

namespace CymeTia.Model.Entity.Request
{
    public class LoginRequest
    {
        [JsonProperty("phone")]
        public string phone { get; set; }

        [JsonProperty("password")]
        public string password { get; set; }
    }
}
