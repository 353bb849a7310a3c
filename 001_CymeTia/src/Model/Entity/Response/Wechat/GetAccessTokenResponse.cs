/*
 * Token reply whose snake_case names match the JSON keys; expires_in is its only numeric field,
 * held as int.
 */
namespace CymeTia.Model.Entity.Response.Wechat
{
    public class GetAccessTokenResponse
    {
        public string access_token { get; set; }

        public int expires_in { get; set; }

        public string refresh_token { get; set; }

        public string openid { get; set; }

        public string scope { get; set; }

        public string unionid { get; set; }
    }
}
