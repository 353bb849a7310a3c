/*
 * Pairs a phone number with the captcha to be checked against it.
 */
namespace CymeTia.Model.Entity.Request
{
    public class ValidatePhoneCaptchaRequest
    {
        public string phone { get; set; }

        public string captcha { get; set; }
    }
}
