/*
 * Holds the reply wrapper and WechatUserInfo. The wrapper has room for both a WechatUserInfo in
 * data and a full UserInfo with tokens, next to need_binding; nothing in these types ties which
 * fields are filled to that flag.
 */
namespace CymeTia.Model.Entity.Response.Wechat
{
    /// <summary>
    /// 当前用户登录后, 但是没有绑定的情况下, 返回下列对象数据(使用到的依赖类为: WechatUserInfo)
    /// </summary>
    public class WechatUserInfoResponse
    {
        public string code { get; set; }

        public string access_token { get; set; }

        public WechatUserInfo data { get; set; }

        public string id { get; set; }

        public string message { get; set; }

        /// <summary>
        /// Defaults to false if the reply omits it.
        /// </summary>
        public bool need_binding { get; set; }

        public string refresh_token { get; set; }

        public UserInfo user_info { get; set; }
    }

    /// <summary>
    /// 微信用户信息
    /// </summary>
    public class WechatUserInfo
    {
        public string openid { get; set; }

        public string nickname { get; set; }

        /// <summary>
        /// An int, unlike the string gender in UserInfo; convert it before copying across.
        /// </summary>
        public int sex { get; set; }

        public string province { get; set; }

        public string city { get; set; }

        public string country { get; set; }

        public string headimgurl { get; set; }

        /// <summary>
        /// Null when the JSON omits it, since the array has no initializer.
        /// </summary>
        public string[] privilege { get; set; }

        public string unionid { get; set; }
    }
}
