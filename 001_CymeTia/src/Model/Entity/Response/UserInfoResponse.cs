/*
 * Reply carrying access and refresh tokens and a UserInfo alongside the string code, message and
 * error fields.
 */
namespace CymeTia.Model.Entity.Response
{
    public class UserInfoResponse
    {
        public string code { get; set; }

        public string message { get; set; }

        public string error { get; set; }

        public string access_token { get; set; }

        public string refresh_token { get; set; }

        public UserInfo user_info { get; set; }
    }
}
