// Stand-in for the product's web service: accounts (phone + password, captchas, tokens), device
// binding, bug feedback, usage reports and the update check, all kept in memory. Records and
// sharing are in Service.Records.cs, the chat service's QR sign-in in Service.Wechat.cs.
// Answers follow the program's Model/Entity/Response shapes: code "200", or an error.
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace ServiceStub
{
    public partial class Service
    {
        public class Account
        {
            public string id, phone, password, nickname, openid;
            public List<string> devices = new List<string>();
        }

        /// <summary>The version the update check answers with.</summary>
        public string Version = "1.0.0";
        /// <summary>The update zip served at soft_url (optional).</summary>
        public string PackagePath;

        private readonly Dictionary<string, Account> accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, string> captchas = new Dictionary<string, string>();
        private readonly Dictionary<string, Account> tokens = new Dictionary<string, Account>();
        private readonly Random random = new Random();
        private int nextId = 1;

        /// <summary>Bug reports kept: user id and text.</summary>
        public readonly List<KeyValuePair<string, string>> Bugs = new List<KeyValuePair<string, string>>();
        /// <summary>Usage reports counted by "device_id/function".</summary>
        public readonly Dictionary<string, int> Reports = new Dictionary<string, int>();

        public Account AddAccount(string phone, string password)
        {
            lock (this)
            {
                Account a = new Account { id = (nextId++).ToString(), phone = phone, password = password, nickname = phone };
                accounts[phone] = a;
                return a;
            }
        }

        /// <summary>The captcha last issued to phone (it is also printed on the console).</summary>
        public string Captcha(string phone)
        {
            lock (this)
                return captchas.TryGetValue(phone, out string c) ? c : null;
        }

        public bool Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string method = ctx.Request.HttpMethod;
            lock (this)
            {
                if (HandleRecords(ctx, method, path) || HandleWechat(ctx, method, path))
                    return true;
                if (method == "GET" && path == "/public/package.zip" && File.Exists(PackagePath))
                {
                    StandInServer.Write(ctx, 200, "application/zip", File.ReadAllBytes(PackagePath));
                    return true;
                }
                if (method != "POST")
                    return false;
                if (path.StartsWith("/device/report/"))
                {
                    JObject r = StandInServer.ReadJson(ctx);
                    string key = r.Value<string>("device_id") + "/" + path.Substring("/device/report/".Length);
                    Reports[key] = (Reports.TryGetValue(key, out int n) ? n : 0) + Math.Max(1, r.Value<int>("click"));
                    Console.WriteLine("report {0}: {1}", key, Reports[key]);
                    StandInServer.WriteJson(ctx, 200, new { code = 200, msg = "ok", data = new { } });
                    return true;
                }
                switch (path)
                {
                    case "/public/get_phone_captcha":
                    case "/public/send-captcha": SendCaptcha(ctx, path == "/public/send-captcha"); return true;
                    case "/public/validate_phone_captcha": CaptchaLogin(ctx); return true;
                    case "/public/login": PasswordLogin(ctx); return true;
                    case "/public/reset-password": ResetPassword(ctx); return true;
                    case "/public/new_version": NewVersion(ctx); return true;
                    case "/cms/reset_password": ChangePassword(ctx); return true;
                    case "/cms/reset_user_info": ResetUserInfo(ctx); return true;
                    case "/device/binding_device": BindDevice(ctx); return true;
                    case "/device/bug_feedback": BugFeedback(ctx); return true;
                    case "/wechat/binding_phone": BindPhone(ctx); return true;
                }
                return false;
            }
        }

        #region answers

        private static void Ok(HttpListenerContext ctx, string message)
        {
            StandInServer.WriteJson(ctx, 200, new { code = "200", message = message });
        }

        private static void Fail(HttpListenerContext ctx, int status, string error)
        {
            StandInServer.WriteJson(ctx, status, new { code = status.ToString(), message = error, error = error });
        }

        private object UserInfo(Account a)
        {
            return new
            {
                id = a.id,
                phone = a.phone,
                nickname = a.nickname,
                bind_device = a.devices.Count > 0 ? a.devices[a.devices.Count - 1] : "",
                device = a.devices.ToArray(),
                allow_save_file = true,
                space_size = "1024M",
                used_space = UsedSpace(a)
            };
        }

        /// <summary>A new token for a; answers a UserInfoResponse.</summary>
        private void LoggedIn(HttpListenerContext ctx, Account a)
        {
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = a;
            StandInServer.WriteJson(ctx, 200, new { code = "200", message = "ok", access_token = token, refresh_token = Guid.NewGuid().ToString("N"), user_info = UserInfo(a) });
        }

        /// <summary>The account of the request's bearer token, or null after answering 401.</summary>
        private Account Auth(HttpListenerContext ctx)
        {
            string header = ctx.Request.Headers["Authorization"] ?? "";
            string token = header.StartsWith("Bearer ") ? header.Substring(7) : header;
            if (tokens.TryGetValue(token, out Account a))
                return a;
            Fail(ctx, 401, "invalid token");
            return null;
        }

        /// <summary>Checks and uses up the captcha issued to phone.</summary>
        private bool TakeCaptcha(string phone, string captcha)
        {
            if (phone == null || !captchas.TryGetValue(phone, out string c) || c != captcha)
                return false;
            captchas.Remove(phone);
            return true;
        }

        #endregion

        #region account

        private void SendCaptcha(HttpListenerContext ctx, bool forReset)
        {
            string phone = StandInServer.ReadJson(ctx).Value<string>("phone");
            if (string.IsNullOrEmpty(phone)) { Fail(ctx, 400, "phone required"); return; }
            if (forReset && !accounts.ContainsKey(phone)) { Fail(ctx, 404, "account not found"); return; }
            // The six-digit code is only printed on the console and reaches no phone. A phone
            // captcha from the service would be delivered to that phone.
            string captcha = random.Next(100000, 1000000).ToString();
            captchas[phone] = captcha;
            Console.WriteLine("captcha for {0}: {1}", phone, captcha);
            Ok(ctx, "captcha sent");
        }

        /// <summary>A phone seen for the first time is registered (without a password).</summary>
        private void CaptchaLogin(HttpListenerContext ctx)
        {
            JObject r = StandInServer.ReadJson(ctx);
            string phone = r.Value<string>("phone");
            if (!TakeCaptcha(phone, r.Value<string>("captcha"))) { Fail(ctx, 400, "wrong captcha"); return; }
            LoggedIn(ctx, accounts.TryGetValue(phone, out Account a) ? a : AddAccount(phone, null));
        }

        private void PasswordLogin(HttpListenerContext ctx)
        {
            JObject r = StandInServer.ReadJson(ctx);
            if (!accounts.TryGetValue(r.Value<string>("phone") ?? "", out Account a) || a.password == null || a.password != r.Value<string>("password"))
            {
                Fail(ctx, 400, "wrong phone or password");
                return;
            }
            LoggedIn(ctx, a);
        }

        private void ResetPassword(HttpListenerContext ctx)
        {
            JObject r = StandInServer.ReadJson(ctx);
            string phone = r.Value<string>("phone"), password = r.Value<string>("password");
            if (string.IsNullOrEmpty(password) || password != r.Value<string>("verify_password")) { Fail(ctx, 400, "passwords differ"); return; }
            if (!accounts.TryGetValue(phone ?? "", out Account a)) { Fail(ctx, 404, "account not found"); return; }
            if (!TakeCaptcha(phone, r.Value<string>("captcha"))) { Fail(ctx, 400, "wrong captcha"); return; }
            a.password = password;
            Ok(ctx, "password reset");
        }

        private void ChangePassword(HttpListenerContext ctx)
        {
            Account a = Auth(ctx);
            if (a == null) return;
            JObject r = StandInServer.ReadJson(ctx);
            string pw = r.Value<string>("new_pwd");
            if (a.password != null && a.password != r.Value<string>("old_pwd")) { Fail(ctx, 400, "wrong password"); return; }
            if (string.IsNullOrEmpty(pw) || pw != r.Value<string>("new_pwd1")) { Fail(ctx, 400, "passwords differ"); return; }
            a.password = pw;
            Ok(ctx, "password changed");
        }

        private void ResetUserInfo(HttpListenerContext ctx)
        {
            Account a = Auth(ctx);
            if (a == null) return;
            string nickname = StandInServer.ReadJson(ctx).Value<string>("nickname");
            if (string.IsNullOrEmpty(nickname)) { Fail(ctx, 400, "nickname required"); return; }
            a.nickname = nickname;
            Ok(ctx, "saved");
        }

        private void BindDevice(HttpListenerContext ctx)
        {
            Account a = Auth(ctx);
            if (a == null) return;
            string device = StandInServer.ReadJson(ctx).Value<string>("device_id");
            if (string.IsNullOrEmpty(device)) { Fail(ctx, 400, "device_id required"); return; }
            foreach (Account other in accounts.Values)
                other.devices.Remove(device);
            a.devices.Add(device);
            Ok(ctx, "device bound");
        }

        private void BugFeedback(HttpListenerContext ctx)
        {
            Account a = Auth(ctx);
            if (a == null) return;
            string text = StandInServer.ReadJson(ctx).Value<string>("context");
            if (string.IsNullOrEmpty(text)) { Fail(ctx, 400, "context required"); return; }
            Bugs.Add(new KeyValuePair<string, string>(a.id, text));
            Console.WriteLine("bug from {0}: {1}", a.phone, text);
            Ok(ctx, "thanks");
        }

        private void NewVersion(HttpListenerContext ctx)
        {
            JObject r = StandInServer.ReadJson(ctx);
            bool newer = System.Version.TryParse(r.Value<string>("soft_version") ?? "", out System.Version have)
                && System.Version.TryParse(Version, out System.Version latest) && latest > have
                // Only a package that can be served is offered.
                && File.Exists(PackagePath);
            StandInServer.WriteJson(ctx, 200, new
            {
                has_new_version = newer,
                new_version = Version,
                product_type = r.Value<string>("product_type"),
                soft_url = StandInServer.BaseUrl(ctx) + "/public/package.zip"
            });
        }

        #endregion
    }
}
