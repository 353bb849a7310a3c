using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Langs.Localization;
using CymeTia.Model.Entity.Request;
using CymeTia.Model.Entity.Response;
using CymeTia.Model.Entity.Response.Record;
using CymeTia.ViewModel;
using Newtonsoft.Json;
using ServiceStub;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Xunit;

namespace CymeTia.Tests
{
    /// <summary>HttpHelper against the service stand-in, through the program's request/response models.</summary>
    public class ServiceTests
    {
        /// <summary>
        /// The static initializer runs StartService once, before the first test of the class
        /// touches the service.
        /// </summary>
        private static readonly Service service = StartService();
        private static readonly HttpHelper http = HttpHelper.GetInstance();
        private const string Host = "https://api.laserhub.example";
        private const string Records = "https://api.meeting-records.example/public/";

        private static Service StartService()
        {
            Service s = new Service();
            StandInServer server = new StandInServer("http://127.0.0.1:5093/");
            // Requests that Service.Handle does not take fall through to StandInServer's JSON 404
            // reply.
            server.Handlers.Add(s.Handle);
            server.Start();
            return s;
        }

        private static T Parse<T>(string json) => JsonConvert.DeserializeObject<T>(json);

        /// <summary>
        /// Returns the parsed reply whether or not the login succeeded, so callers check code
        /// themselves.
        /// </summary>
        private static UserInfoResponse Login(string phone, string password) =>
            Parse<UserInfoResponse>(http.PasswordLogin(Host + "/public/login", new LoginRequest { phone = phone, password = password }));

        private static string NewAccount(string phone)
        {
            service.AddAccount(phone, "pw1");
            // The token comes from a real password login, so any test that needs one also goes
            // through the login path.
            return Login(phone, "pw1").access_token;
        }

        [Fact]
        public void PasswordLoginRightAndWrong()
        {
            NewAccount("13800000001");
            UserInfoResponse ok = Login("13800000001", "pw1");
            Assert.Equal("200", ok.code);
            Assert.Equal("13800000001", ok.user_info.phone);
            UserInfoResponse bad = Login("13800000001", "nope");
            // A wrong password gives a code other than "200" together with a non-empty error text.
            Assert.NotEqual("200", bad.code);
            Assert.False(string.IsNullOrEmpty(bad.error));
        }

        [Fact]
        public void CaptchaLoginTakesTheIssuedCaptchaOnce()
        {
            var req = new ValidatePhoneCaptchaRequest { phone = "13800000002" };
            Assert.Equal("200", Parse<BaseResponse>(http.GetPhoneCaptcha(Host + "/public/get_phone_captcha", new GetPhoneCaptchaRequest { phone = req.phone })).code);
            // The issued captcha is read straight from the Service, as a test has no other way to
            // receive it.
            req.captcha = service.Captcha(req.phone);
            UserInfoResponse resp = Parse<UserInfoResponse>(http.PhoneCaptchaLogin(Host + "/public/validate_phone_captcha", req));
            Assert.Equal("200", resp.code);
            Assert.False(string.IsNullOrEmpty(resp.access_token));
            // Sending the same request again is refused, so a captcha works for a single login.
            Assert.NotEqual("200", Parse<UserInfoResponse>(http.PhoneCaptchaLogin(Host + "/public/validate_phone_captcha", req)).code);
        }

        [Fact]
        public void ResetPasswordThenLoginWithTheNewOne()
        {
            NewAccount("13800000003");
            // The reply is not checked; this call only has to make the Service issue a captcha
            // that the next line reads.
            http.GetPhoneCaptcha(Host + "/public/send-captcha", new GetPhoneCaptchaRequest { phone = "13800000003" });
            var req = new ResetPasswordRequest { phone = "13800000003", captcha = service.Captcha("13800000003"), password = "pw2", verify_password = "pw2" };
            Assert.Equal("200", Parse<BaseResponse>(http.ResetPhoneConfirm(Host + "/public/reset-password", req)).code);
            Assert.Equal("200", Login("13800000003", "pw2").code);
            // After the reset the old password no longer logs in.
            Assert.NotEqual("200", Login("13800000003", "pw1").code);
        }

        [Fact]
        public void ChangePasswordWithBadTokenIsRefused()
        {
            NewAccount("13800000004");
            var req = new ModifyPasswordRequest { old_pwd = "pw1", new_pwd = "pw3", new_pwd1 = "pw3" };
            // A bad token is refused with "401" in the reply body, and the next line shows that
            // the password stayed the same.
            Assert.Equal("401", Parse<BaseResponse>(http.ModifyPassword(Host + "/cms/reset_password", "bad-token", req)).code);
            Assert.Equal("200", Login("13800000004", "pw1").code);
        }

        [Fact]
        public void BugFeedbackIsKept()
        {
            string token = NewAccount("13800000005");
            var req = new SubmitBugRequest { user_id = "x", context = "laser flickers" };
            Assert.Equal("200", Parse<BaseResponse>(http.SubmitBug(Host + "/device/bug_feedback", token, req)).code);
            // The feedback text has to reach the Service's Bugs store; user_id is filled with a
            // placeholder.
            Assert.Contains(service.Bugs, b => b.Value == "laser flickers");
        }

        [Fact]
        public void UpdateCheckAnswersANewerVersionWithAPackageOnly()
        {
            service.PackagePath = null;
            // Even an older client version gets no update while the Service has no package to
            // offer.
            Assert.False(http.CheckNewVersion("0.9.0", "zh-cn").has_new_version);
            // GetTempFileName creates an empty file, which is enough to give the Service a package
            // path.
            service.PackagePath = Path.GetTempFileName();
            NewVersionResponse older = http.CheckNewVersion("0.9.0", "zh-cn");
            Assert.True(older.has_new_version);
            Assert.Equal(service.Version, older.new_version);
            // Asking with the Service's own version gets no update.
            Assert.False(http.CheckNewVersion(service.Version, "zh-cn").has_new_version);
        }

        [Fact]
        public void UploadedImagesMakeOneMeetingThatRenamesAndDeletes()
        {
            string token = NewAccount("13800000006");
            string dir = Path.Combine(Path.GetTempPath(), "servicetests");
            Directory.CreateDirectory(dir);
            // Three small files named 1000.png, 2000.png and 3000.png, uploaded in that order.
            string[] images = Enumerable.Range(1, 3).Select(i => Path.Combine(dir, i + "000.png")).ToArray();
            foreach (string f in images)
                File.WriteAllBytes(f, new byte[] { 1, 2, 3 });
            string url = "https://api.meetingcloud.example/device/upload_image";
            // The first upload creates a meeting named "meeting" and returns its id; each later
            // upload passes that id and has to get the same one back.
            ImageInfoResponse first = Parse<ImageInfoResponse>(http.UploadFirstImage(url, token, images[0], "SN1", "meeting"));
            string meetId = first.data.meeting_id;
            foreach (string f in images.Skip(1))
                Assert.Equal(meetId, Parse<ImageInfoResponse>(http.UploadMeettingImage(url, token, f, "SN1", meetId)).data.meeting_id);

            // Single() means this fresh account owns exactly one meeting.
            RecordInfo meeting = Parse<GetServerRecordFolderResponse>(http.GetRecordFile(Records + "self-folder", token)).data.Single();
            Assert.Equal("meeting", meeting.meeting_name);
            RecordFileInfo[] files = Parse<GetRecordFilesResponse>(http.GetUserFolder(Records + "meeting-files/" + meetId, token)).data;
            // The file list keeps the upload order.
            Assert.Equal(new[] { "1000.png", "2000.png", "3000.png" }, files.Select(f => f.name).ToArray());

            Assert.Equal("200", Parse<BaseResponse>(http.RenameRecord(Records + "self-folder", token, new RenameRecordRequest { meeting_id = meetId, new_name = "renamed" })).code);
            // A file is deleted by the id taken from the file list, here the first one, 1000.png.
            Assert.Equal("200", Parse<BaseResponse>(http.DeleteFile(Records + "meeting-file/" + files[0].id, token)).code);
            Assert.Equal("renamed", Parse<GetServerRecordFolderResponse>(http.GetRecordFile(Records + "self-folder", token)).data.Single().meeting_name);
            // Renaming changed only the meeting name, and the delete left two files.
            Assert.Equal(2, Parse<GetRecordFilesResponse>(http.GetUserFolder(Records + "meeting-files/" + meetId, token)).data.Length);

            Assert.Equal("200", Parse<BaseResponse>(http.DeleteRecord(Records + "self-folder/" + meetId, token)).code);
            // Deleting the meeting empties this account's folder list.
            Assert.Empty(Parse<GetServerRecordFolderResponse>(http.GetRecordFile(Records + "self-folder", token)).data);
        }

        [Fact]
        public void AccessCodeSetThenCancelledAndBadTokenRefused()
        {
            string token = NewAccount("13800000007");
            string image = Path.Combine(Path.GetTempPath(), "servicetests-1000.png");
            File.WriteAllBytes(image, new byte[] { 1 });
            // One image upload is enough to create a meeting, named "m", for this account.
            string meetId = Parse<ImageInfoResponse>(http.UploadFirstImage("https://api.laser-device.example/device/upload_image", token, image, "SN1", "m")).data.meeting_id;
            string url = "https://api.meeting.example/device/";
            Assert.Equal("200", Parse<BaseResponse>(http.SetMeetingPassword(url + "set_password", token, meetId, "1234")).code);
            // Setting an access code clears the meeting's show flag in the folder list, and
            // cancelling the code sets it again.
            Assert.False(Parse<GetServerRecordFolderResponse>(http.GetRecordFile(Records + "self-folder", token)).data.Single().show);
            Assert.Equal("200", Parse<BaseResponse>(http.CancelMeetingPassword(url + "cancel_password", token, meetId)).code);
            Assert.True(Parse<GetServerRecordFolderResponse>(http.GetRecordFile(Records + "self-folder", token)).data.Single().show);
            // A bad token gets "401" as the code of a reply that still parses as a folder
            // response.
            Assert.Equal("401", Parse<GetServerRecordFolderResponse>(http.GetRecordFile(Records + "self-folder", "bad-token")).code);
        }

        [Fact]
        public void QrSignInStopsPollingWhenTheCodeExpires()
        {
            int polls = 0;
            // Its prefix is longer than the main server's on the same port, so requests under
            // /connect/l/ reach this handler instead of the Service.
            StandInServer expired = new StandInServer("http://127.0.0.1:5093/connect/l/");
            expired.Handlers.Add(ctx =>
            {
                // Handlers run on thread-pool threads, so the count is raised with Interlocked.
                Interlocked.Increment(ref polls);
                // Every poll gets the 402 reply that this test treats as an expired code.
                StandInServer.Write(ctx, 200, "text/javascript", Encoding.UTF8.GetBytes("window.wx_errcode=402;window.wx_code='';"));
                return true;
            });
            expired.Start();
            try
            {
                WechatLoginHelper helper = new WechatLoginHelper(null);
                helper.GetWechatLoginQRUrl("<img src=\"/connect/qrcode/u1\"/>");
                helper.GetLoginCode();
                // The 1.5 s wait leaves time for more polls if the helper kept going; exactly one
                // poll means the 402 reply ended it.
                Thread.Sleep(1500);
                Assert.Equal(1, polls);
            }
            finally
            {
                // Stopping makes the listener's GetContext fail, which ends its accept loop, so
                // this handler answers nothing after the test, even when an assert fails.
                expired.Stop();
            }
        }

        [Fact]
        public void DeviceBindingWithANonJsonReplyIsOnlyLogged()
        {
            // The shared CommonViewModel.Current gets an English definition only when nothing has
            // set one, so a language set elsewhere in the process is kept.
            if (CommonViewModel.Current.LanguageDefn == null)
            {
                CommonViewModel.Current.language = "en_us";
                CommonViewModel.Current.LanguageDefn = new UILanguageDefn("en_us");
            }
            StandInServer html = new StandInServer("http://127.0.0.1:5093/device/binding_device/");
            // Answers a 502 whose body is HTML, not the JSON the client parses.
            html.Handlers.Add(ctx => { StandInServer.Write(ctx, 502, "text/html", Encoding.UTF8.GetBytes("<html>Bad Gateway</html>")); return true; });
            html.Start();
            try
            {
                // The view model is also stored in the static CoolMainContent.loginViewModel, so
                // code that reaches it from there sees this one.
                LoginViewModel vm = CoolMainContent.loginViewModel = new LoginViewModel { DeviceSn = "SN1" };
                // Fake sign-in data: BingDevice needs a token and a user id, and these are never
                // checked against the Service.
                vm.userInfoResponse = new UserInfoResponse { access_token = "t", user_info = new UserInfo { id = "1" } };
                // LoginSuccess's polling thread calls this; an exception there would end the program.
                vm.BingDevice();
            }
            finally
            {
                html.Stop();
            }
        }
    }
}
