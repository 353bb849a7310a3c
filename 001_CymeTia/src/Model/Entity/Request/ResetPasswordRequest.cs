/*
 * Phone, captcha and a password entered twice, all plain strings with no checks of their own.
 */
namespace CymeTia.Model.Entity.Request
{
    public class ResetPasswordRequest
    {
        public string phone { get; set; }

        public string captcha { get; set; }

        public string password { get; set; }

        public string verify_password { get; set; }
    }
}
