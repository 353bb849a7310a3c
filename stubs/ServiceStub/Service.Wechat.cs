// Stand-in for the chat service's QR sign-in (the open.weixin.qq.com pages LoginWindow loads) and
// the service's /wechat/wechat_login. The QR page shows an image whose src ends in the uuid and
// polls until the QR is "scanned" by opening /connect/scan?uuid=... (printed on the console); then
// it goes to /wechat/wechat_login with a code, which answers a WechatUserInfoResponse.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;

namespace ServiceStub
{
    public partial class Service
    {
        /// <summary>
        /// The same fixed image is served for every uuid at /connect/qrcode/ and as every head
        /// image. The chat service's sign-in page instead shows an image that encodes that
        /// sign-in's QR. Nothing here can be scanned with a phone, so a scan is made by opening
        /// /connect/scan.
        /// </summary>
        private const string BlankPng = "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8/5+hHgAHggJ/PchI7wAAAABJRU5ErkJggg==";

        /// <summary>uuid → code once scanned ("" before).</summary>
        private readonly Dictionary<string, string> qrCodes = new Dictionary<string, string>();
        /// <summary>code → openid of the chat user who scanned.</summary>
        private readonly Dictionary<string, string> codeOpenids = new Dictionary<string, string>();

        private bool HandleWechat(HttpListenerContext ctx, string method, string path)
        {
            if (method != "GET")
                return false;
            var q = ctx.Request.QueryString;
            string baseUrl = StandInServer.BaseUrl(ctx);
            switch (path)
            {
                case "/connect/qrconnect":
                    {
                        string uuid = Guid.NewGuid().ToString("N");
                        qrCodes[uuid] = "";
                        string redirect = baseUrl + new Uri(q["redirect_uri"] ?? "http://x/wechat/wechat_login").AbsolutePath + "?state=" + q["state"] + "&code=";
                        Console.WriteLine("QR sign-in: open {0}/connect/scan?uuid={1} to scan it", baseUrl, uuid);
                        string html = "<html><body><img class=\"qrcode\" src=\"/connect/qrcode/" + uuid + "\"/><script>"
                            + "function poll(){var x=new XMLHttpRequest();x.open('GET','/connect/l/qrconnect?uuid=" + uuid + "&_='+new Date().getTime(),true);"
                            + "x.onreadystatechange=function(){if(x.readyState!=4)return;var m=/wx_errcode=405;window.wx_code='([^']*)'/.exec(x.responseText);"
                            + "if(m)location.href='" + redirect + "'+m[1];else setTimeout(poll,1000);};x.send();}poll();</script></body></html>";
                        StandInServer.Write(ctx, 200, "text/html; charset=utf-8", Encoding.UTF8.GetBytes(html));
                        return true;
                    }
                case "/connect/scan":
                    {
                        string uuid = q["uuid"] ?? "";
                        if (!qrCodes.ContainsKey(uuid)) { Fail(ctx, 404, "unknown uuid"); return true; }
                        // Any request for a known uuid counts as a scan. The openid comes from the
                        // query, or a fixed default without one. In the chat service, the openid
                        // belongs to the user whose phone scanned and confirmed the QR.
                        string code = Guid.NewGuid().ToString("N");
                        qrCodes[uuid] = code;
                        codeOpenids[code] = q["openid"] ?? "stand-in-openid";
                        Ok(ctx, "scanned");
                        return true;
                    }
                case "/connect/l/qrconnect":
                    {
                        qrCodes.TryGetValue(q["uuid"] ?? "", out string code);
                        string js = string.IsNullOrEmpty(code) ? "window.wx_errcode=408;window.wx_code='';" : "window.wx_errcode=405;window.wx_code='" + code + "';";
                        StandInServer.Write(ctx, 200, "text/javascript", Encoding.UTF8.GetBytes(js));
                        return true;
                    }
                case "/wechat/head.png":
                    StandInServer.Write(ctx, 200, "image/png", Convert.FromBase64String(BlankPng));
                    return true;
                case "/wechat/wechat_login":
                    WechatLogin(ctx, q["code"] ?? "", baseUrl);
                    return true;
            }
            if (path.StartsWith("/connect/qrcode/"))
            {
                StandInServer.Write(ctx, 200, "image/png", Convert.FromBase64String(BlankPng));
                return true;
            }
            return false;
        }

        /// <summary>need_binding for a chat user no account is bound to, else tokens and user_info.</summary>
        private void WechatLogin(HttpListenerContext ctx, string code, string baseUrl)
        {
            if (!codeOpenids.TryGetValue(code, out string openid)) { Fail(ctx, 400, "invalid code"); return; }
            codeOpenids.Remove(code);
            var data = new { openid = openid, nickname = "stand-in user", sex = 0, headimgurl = baseUrl + "/wechat/head.png", privilege = new string[0], unionid = openid };
            Account a = accounts.Values.FirstOrDefault(x => x.openid == openid);
            if (a == null)
            {
                StandInServer.WriteJson(ctx, 200, new { code = "200", message = "ok", need_binding = true, data = data });
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = a;
            StandInServer.WriteJson(ctx, 200, new { code = "200", message = "ok", need_binding = false, id = a.id, access_token = token, refresh_token = Guid.NewGuid().ToString("N"), user_info = UserInfo(a), data = data });
        }

        /// <summary>/wechat/binding_phone: phone + captcha bind the chat user's openid to that account.</summary>
        private void BindPhone(HttpListenerContext ctx)
        {
            var r = StandInServer.ReadJson(ctx);
            string phone = r.Value<string>("phone"), openid = r.Value<string>("openid");
            if (string.IsNullOrEmpty(openid)) { Fail(ctx, 400, "openid required"); return; }
            if (!TakeCaptcha(phone, r.Value<string>("captcha"))) { Fail(ctx, 400, "wrong captcha"); return; }
            Account a = accounts.TryGetValue(phone, out Account found) ? found : AddAccount(phone, null);
            a.openid = openid;
            LoggedIn(ctx, a);
        }
    }
}
