/*
 * Request body holding a single phone number and no other field.
 */
namespace CymeTia.Model.Entity.Request
{
    public class GetPhoneCaptchaRequest
    {
        public string phone { get; set; }
    }
}
