/*
 * Carries a phone number, its captcha and an openid together as one request body.
 */
namespace CymeTia.Model.Entity.Request
{
    public class BingPhoneRequest
    {
        public string phone { get; set; }

        public string captcha { get; set; }

        public string openid { get; set; }
    }
}
