/*
 * Runs a WeChat QR-code login in fixed steps that share state through instance fields.
 * GetWechatQRUrl stores a timestamp as state along with the authorisation page URL,
 * GetWechatLoginHtml fetches that page, and GetWechatLoginQRUrl pulls the QR image URL out of it
 * and keeps its last path segment as uuid. GetLoginCode then polls on a background thread with
 * uuid and state until the scan is confirmed. It exchanges the code for an access token, fetches
 * the user profile and hands it to the callback given to the constructor, so the calls must follow
 * this order.
 */
using CymeTia.Model.Entity.Response.Wechat;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Diagnostics;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;

namespace CymeTia.Helper
{
    /// <summary>
    /// Receives the deserialised profile. It is invoked on the polling thread, not on the thread
    /// that called GetLoginCode.
    /// </summary>
    public delegate void WechatLogoinResult(WechatUserInfo info);
    public class WechatLoginHelper
    {

        private string Appid = "YOUR_WECHAT_APPID";
        private string AppSecret = "YOUR_WECHAT_APPSECRET";
        private string redirect_uri = "https://api.laserapp.example/wechat/wechat_login";

        /// <summary>
        /// uuid is set by GetWechatLoginQRUrl and read by every poll, state is set by
        /// GetWechatQRUrl, and CODE is set once the scan is confirmed and then used in the token
        /// exchange.
        /// </summary>
        private string uuid = string.Empty;
        private string state = string.Empty;
        private string CODE = string.Empty;

        public string WechatQRUrl = string.Empty;

        private GetAccessTokenResponse getAccessTokenResponse;
        private WechatLogoinResult wechatLogoinResult;

        public WechatLoginHelper(WechatLogoinResult result)
        {
            this.wechatLogoinResult = result;
        }

        /// <summary>
        /// 获取微信登录链接
        /// </summary>
        /// <returns></returns>
        public string GetWechatQRUrl()
        {
            // A fresh state on each call also changes the value sent as the _ parameter of each
            // later poll.
            state = GetTimeStamp();
            WechatQRUrl = HttpHelper.StandInUrl($@"https://open.weixin.qq.com/connect/qrconnect?appid={Appid}&redirect_uri={redirect_uri}&response_type=code&scope=snsapi_login&state={state}#wechat_redirect");

            return WechatQRUrl;
        }

        /// <summary>
        /// 获取当前Unix时间戳
        /// </summary>
        /// <returns></returns>
        public string GetTimeStamp()
        {
            // Counts whole seconds from 1970-01-01 to the local DateTime.Now, rounded to the
            // nearest second by Convert.ToInt64.
            TimeSpan ts = DateTime.Now - new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return Convert.ToInt64(ts.TotalSeconds).ToString();
        }

        /// <summary>
        /// 通过获取到的二维码链接获取到微信登录二维码网页
        /// </summary>
        /// <returns></returns>
        public string GetWechatLoginHtml()
        {
            // Requests whatever WechatQRUrl currently holds, so GetWechatQRUrl must have run
            // first.
            var client = new RestClient(WechatQRUrl)
            {
                Timeout = -1
            };
            var request = new RestRequest(Method.GET);

            var response = client.Execute(request);
            return response.Content;
        }

        /// <summary>
        /// 通过获取到的登录网页获取二维码图片链接
        /// </summary>
        /// <param name="html"></param>
        /// <returns></returns>
        public string GetWechatLoginQRUrl(string html)
        {
            // Takes the first image URL in the page, which is a path relative to the host; for a
            // path ending in /qrcode/abc the uuid becomes abc. A page with no images makes the
            // indexing below throw.
            var list = HtmlHelper.GetHtmlImageUrlList(html);

            var urls = list[0].Split('/');
            uuid = urls[urls.Count() - 1];
            return HttpHelper.StandInUrl("https://open.weixin.qq.com" + list[0]);
        }

        /// <summary>
        /// 获取登录用户的信息
        /// </summary>
        /// <returns></returns>

        public string GetWechatUserInfo(string url)
        {
            var client = new RestClient(HttpHelper.StandInUrl(url))
            {
                Timeout = -1
            };
            var request = new RestRequest(Method.GET);
            var response = client.Execute(request);
            return response.Content;
        }

        /// <summary>
        /// 轮询获取CODE
        /// </summary>
        public void GetLoginCode()
        {
            // The loop has no attempt limit. It stops only on code 402 or 403, or after a
            // successful 405. A response that does not match the pattern gives an empty code and
            // another try after 300 ms.
            Thread thread = new Thread(() =>
            {
                while (true)
                {
                    var client = new RestClient(HttpHelper.StandInUrl($@"https://long.open.weixin.qq.com/connect/l/qrconnect?uuid={uuid}&_={state}"))
                    {
                        Timeout = -1
                    };
                    var request = new RestRequest(Method.GET);
                    IRestResponse response = client.Execute(request);

                    // Group 1 captures the status code and group 2 the authorisation code from the
                    // script text of the poll response.
                    Regex regex = new Regex(@"window.wx_errcode=(\d+);window.wx_code='(\S*?)';");

                    var match = regex.Match(response.Content);
                    var err_code = match.Groups[1].Value;
                    //408未扫码 405 已扫码 402 二维码已过期 403 用户已取消

                    if (err_code == "402" || err_code == "403")
                    {
                        break;
                    }
                    if (err_code == "405")
                    {
                        CODE = match.Groups[2].Value;
                        Trace.WriteLine("用户微信已授权");
                        // The token exchange, the profile request and the callback all run
                        // synchronously on this polling thread before the loop ends.
                        GetAccess_token();
                        break;
                    }
                    Thread.Sleep(300);
                }
            });
            // A background thread, so a pending poll does not keep the process alive at exit.
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 通过CODE获取access_token和openid
        /// </summary>
        private void GetAccess_token()
        {
            var client = new RestClient(HttpHelper.StandInUrl($@"https://api.weixin.qq.com/sns/oauth2/access_token?appid={Appid}&secret={AppSecret}&code={CODE}&grant_type=authorization_code"))
            {
                Timeout = -1
            };
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            // A null result, for example from empty content, ends the flow without calling the
            // callback.
            getAccessTokenResponse = (GetAccessTokenResponse)JsonConvert.DeserializeObject(response.Content, typeof(GetAccessTokenResponse));
            if (getAccessTokenResponse != null)
            {
                GetUserInfo();
            }
        }

        /// <summary>
        /// 获取用户信息
        /// </summary>
        private void GetUserInfo()
        {
            var client = new RestClient(HttpHelper.StandInUrl($"https://api.weixin.qq.com/sns/userinfo?access_token={getAccessTokenResponse.access_token}&openid={getAccessTokenResponse.openid}"))
            {
                Timeout = -1
            };
            var request = new RestRequest(Method.GET);
            IRestResponse response = client.Execute(request);
            // The callback receives whatever the profile response deserialises to, which is null
            // for empty content.
            var wechatUserInfo = (WechatUserInfo)JsonConvert.DeserializeObject(response.Content, typeof(WechatUserInfo));
            //将返回结果传出
            wechatLogoinResult.Invoke(wechatUserInfo);
        }
    }
}
