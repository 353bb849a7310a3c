/*
 * Backs the login and account screens. It sends phone-captcha, password, automatic and WeChat
 * phone-binding logins, plus password change, password reset, nickname change and bug feedback, to
 * HTTP endpoints through HttpHelper, and decodes each JSON reply with Newtonsoft.Json. A reply
 * counts as accepted only when its code string equals "200"; otherwise the server's error text or
 * a localized failure text is shown through TimerMessageBox. Each successful login stores its
 * reply, copies phone and nickname into this view model and CoolMainContent, and calls
 * LoginSuccess, which prepares the per-user record folder and starts a background device-binding
 * poller. A shared one-second timer runs a 60-second countdown on the get-code button; both
 * captcha requests start it, and successful logins and password resets stop and reset it.
 */
using System;
using System.Text;
using System.Threading;
using System.IO;
using System.Windows;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Ioc;
using Newtonsoft.Json;

using System.Timers;

using CymeTia.Helper;
using CymeTia.Model.Entity.Response;
using CymeTia.Model.Entity.Request;
using CymeTia.Model.Entity.Response.Wechat;
using CymeTia.Common.APSla;
using CymeTia.View.Msg;

namespace CymeTia.ViewModel
{
    /// <summary>
    /// This class contains properties that a View can data bind to.
    /// <para>
    /// Use the <strong>mvvminpc</strong> snippet to add bindable properties to this ViewModel.
    /// </para>
    /// <para>
    /// You can also use Blend to data bind with the tool's support.
    /// </para>
    /// <para>
    /// See http://www.galasoft.ch/mvvm
    /// </para>
    /// </summary>

    //网络登录的json响应数据
    public class LoginViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the reply of the most recent successful login and stays null until one succeeds.
        /// Its access_token authorizes ModifyPassword, BingDevice, SubmitBug and ResetUserInfo, so
        /// those depend on a prior login.
        /// </summary>
        public UserInfoResponse userInfoResponse;
        public WechatUserInfoResponse wechatUserInfoResponse;
        /// <summary>
        /// Drives the get-code countdown. It is created stopped and only started after a captcha
        /// request is accepted.
        /// </summary>
        private System.Timers.Timer aTimer;
        /// <summary>
        /// Seconds left in the countdown. Each tick shows this value and then decrements it, and
        /// every stop path puts it back to 60 so the next countdown starts full.
        /// </summary>
        private int second = 60;

        /// <summary>
        /// Builds only the countdown timer. With a 1000 ms interval and AutoReset true it fires
        /// every second once started, and Enabled false keeps it idle until a captcha request
        /// succeeds.
        /// </summary>
        public LoginViewModel()
        {
            /************************倒计时60s******************************/
            aTimer = new System.Timers.Timer(1000);
            // Elapsed is raised on a thread-pool thread, because no SynchronizingObject is set, so
            // antilostHandle runs off the UI thread while it updates bound properties.
            aTimer.Elapsed += new ElapsedEventHandler(antilostHandle);
            //设置是执行一次（false）还是一直执行(true)；  
            aTimer.AutoReset = true;
            //是否执行System.Timers.Timer.Elapsed事件；   
            aTimer.Enabled = false;
            /************************倒计时60s******************************/
        }

        /// <summary>
        /// 定时器，每秒执行一次，倒计时到0时停止
        /// </summary>
        /// <param name="source"></param>
        /// <param name="e"></param>
        private void antilostHandle(object source, ElapsedEventArgs e)
        {
            //定时器已停止（如登录成功已复位）时，忽略已排队的这次触发
            if (!aTimer.Enabled)
                return;
            // Trace from a fresh start: the first tick comes one second after Start, shows "60s"
            // and drops second to 59. The sixtieth tick shows "1s", drops second to 0 and enters
            // the branch below, so the button reads 60s down to 1s.
            Content = string.Format("{0}s", second);//动态修改button上的值
            second--;
            // Reaching zero ends the countdown. The timer stops, second returns to 60, the
            // localized get-code text comes back and the button is enabled again, the same reset
            // the success paths perform.
            if (second == 0)
            {
                aTimer.Stop();//停止计时器  
                second = 60;
                Content = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_GetCode");//动态修改button上的值
                bEnable = true;
            }

        }

        //定义获取验证码按钮是否可用的变量
        private bool _bEnable = true;

        /// <summary>
        /// 获取验证码按钮是否可用
        /// </summary>
        public bool bEnable
        {
            // Bound to whether the get-code button can be clicked. It is false from an accepted
            // captcha request until the countdown ends or a login or password reset succeeds.
            get { return _bEnable; }
            set
            {
                _bEnable = value;
                RaisePropertyChanged("bEnable");
            }
        }

        //定义获取验证码按钮上的文字
        private string content = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_GetCode");

        /// <summary>
        /// Text of the get-code button. It shows the localized get-code string while idle and "Ns"
        /// while counting down, starting from the text read when the view model is built.
        /// </summary>
        public string Content
        {
            get { return content; }
            set
            {
                content = value;
                RaisePropertyChanged("Content");
            }
        }

        //定义是否绑定设备的变量
        private bool _bBingDevice;

        /// <summary>
        /// Set true after an automatic login, or after a password login with remember-password
        /// checked. Set false after a captcha login, a password login without remember-password, or
        /// a failed automatic login. The bind poller in LoginSuccess does not read it.
        /// </summary>
        public bool bBingDevice
        {
            get { return _bBingDevice; }
            set
            {
                _bBingDevice = value;
                RaisePropertyChanged("bBingDevice");
            }
        }
        //定义设备信息
        private String _deviceType = string.Empty;

        public String DeviceType
        {
            get { return _deviceType; }
            set
            {
                _deviceType = value;
                RaisePropertyChanged("DeviceType");
            }
        }
        private String _deviceSn = string.Empty;
        /// <summary>
        /// The LoginSuccess poller reads this through CoolMainContent.loginViewModel. Once it is
        /// non-empty while CoolMainContent.bUsbConnected is true, BingDevice sends it as device_id.
        /// </summary>
        public String DeviceSn
        {
            get { return _deviceSn; }
            set
            {
                _deviceSn = value;
                RaisePropertyChanged("DeviceSn");
            }
        }
        private String _hwVersion = string.Empty;
        public String HwVersion
        {
            get { return _hwVersion; }
            set
            {
                _hwVersion = value;
                RaisePropertyChanged("HwVersion");
            }
        }

        //定义用户信息
        private string userName = string.Empty;

        /// <summary>
        /// Holds the phone number from the login reply, not the typed text. LoginSuccess hashes it
        /// to name the record folder, so it must be assigned before LoginSuccess runs.
        /// </summary>
        public string UserName
        {
            get { return userName; }
            set
            {
                userName = value;
                RaisePropertyChanged("UserName");
            }
        }
        private string nickName = string.Empty;

        public string NickName
        {
            get { return nickName; }
            set
            {
                nickName = value;
                RaisePropertyChanged("NickName");
            }
        }

        private string spaceSize = string.Empty;

        /// <summary>
        /// Shown as "used/total" from user_info. For example, used_space 12 and space_size 100 give
        /// "12/100", with the numbers formatted as the server sent them.
        /// </summary>
        public string SpaceSize
        {
            get { return spaceSize; }
            set
            {
                spaceSize = value;
                RaisePropertyChanged("SpaceSize");
            }
        }

        private bool _bRememberPassword;

        /// <summary>
        /// Read only by PasswordLogin after an accepted login, to decide whether MainWindow stores
        /// the credentials.
        /// </summary>
        public bool bRememberPassword
        {
            get { return _bRememberPassword; }
            set
            {
                _bRememberPassword = value;
                RaisePropertyChanged("bRememberPassword");
            }
        }

        private bool _bEnableUpload;

        public bool bEnableUpload
        {
            get { return _bEnableUpload; }
            set
            {
                _bEnableUpload = value;
                // Each assignment also persists the flag through RegistryHelper as the text "True"
                // or "False" before notifying bindings, so the stored value follows every change,
                // repeated ones included.
                RegistryHelper.AddValue("bEnableUpload", _bEnableUpload.ToString());
                RaisePropertyChanged("bEnableUpload");
            }
        }

        private string newRecordNum = "";

        /// <summary>
        /// Filled by UpdateNewRecordNum, which LoginSuccess calls once per successful login.
        /// </summary>
        public string NewRecordNum
        {
            get { return newRecordNum; }
            set
            {
                newRecordNum = value;
                RaisePropertyChanged("NewRecordNum");
            }
        }

        /// <summary>
        /// 手机登录： 获取手机短信验证码
        /// </summary>
        /// <param name="phone"></param>
        /// <returns></returns>
        public bool PhoneLogin_GetPhoneCaptcha(String phone)
        {
            // Requests an SMS code for phone login. There is no try block here, so an exception
            // from HttpHelper or the JSON decoder reaches the caller instead of the failure box.
            GetPhoneCaptchaRequest req = new GetPhoneCaptchaRequest();
            req.phone = phone;
            String response = HttpHelper.GetInstance().GetPhoneCaptcha("https://api.laserhub.example/public/get_phone_captcha", req);
            BaseResponse resp = (BaseResponse)JsonConvert.DeserializeObject(response, typeof(BaseResponse));
            if (resp == null)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            // Only the exact string "200" counts as accepted. Any other code shows the server's
            // error text and leaves the button enabled.
            if (resp.code == "200")
            {
                // Starting the countdown and disabling the button together blocks another request
                // for 60 seconds. GetResetPhoneCaptcha drives the same timer and button state.
                aTimer.Start();//启动定时器  
                bEnable = false;
                TimerMessageBox.Show(null, resp.message);
                return true;
            }
            TimerMessageBox.Show(null, resp.error);
            return false;
        }

        /// <summary>
        /// 手机登录：使用短信验证码登录
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="captcha"></param>
        /// <returns></returns>
        public bool PhoneCaptchaLogin(String phone, String captcha)
        {
            // The whole exchange is wrapped, so any exception, including one from a reply without
            // user_info, is logged and reported with the generic failure text.
            try
            {
                ValidatePhoneCaptchaRequest req = new ValidatePhoneCaptchaRequest();
                req.phone = phone;
                req.captcha = captcha;
                String response = HttpHelper.GetInstance().PhoneCaptchaLogin("https://api.laserhub.example/public/validate_phone_captcha", req);
                UserInfoResponse resp = (UserInfoResponse)JsonConvert.DeserializeObject(response, typeof(UserInfoResponse));
                if (resp == null)
                {
                    TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                    return false;
                }
                if (resp.code == "200")
                {
                    // The reply is stored first because LoginSuccess and the later token-bearing
                    // calls read it.
                    userInfoResponse = resp;
                    CoolMainContent.bLogin = true;
                    // The chained assignment writes the phone number to both CoolMainContent and
                    // the bound UserName.
                    CoolMainContent.UserName = UserName = userInfoResponse.user_info.phone;
                    CoolMainContent.NickName = NickName = userInfoResponse.user_info.nickname;
                    SpaceSize = string.Format("{0}/{1}", userInfoResponse.user_info.used_space, userInfoResponse.user_info.space_size);

                    /*关闭倒计时*/
                    aTimer.Stop();
                    // A login can succeed mid-countdown, so the timer is stopped and the button
                    // restored. The Enabled check in antilostHandle then drops any tick that was
                    // already queued.
                    second = 60;
                    bEnable = true;
                    Content = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_GetCode");
                    /*************************************************/

                    LoginSuccess();
                    // This path always clears bBingDevice, whatever bRememberPassword holds.
                    bBingDevice = false;
                    return true;
                }
                // A rejected login marks the shared login flag false, so a poller left from an
                // earlier login exits on its next one-second check.
                CoolMainContent.bLogin = false;
                TimerMessageBox.Show(null, resp.error);
                return false;
            }
            catch (Exception e)
            {
                // Only the exception message is logged; the user sees the generic localized
                // failure text.
                LogHelper.Info(this.GetType(), e.Message);
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
        }

        /// <summary>
        /// 密码登录
        /// </summary>
        /// <param name="username"></param>
        /// <param name="password"></param>
        /// <returns></returns>
        public bool PasswordLogin(String username, String password)
        {
            try
            {
                // The typed username is placed in the request's phone field.
                LoginRequest req = new LoginRequest();
                req.phone = username;
                req.password = password;
                String response = HttpHelper.GetInstance().PasswordLogin("https://api.laserhub.example/public/login", req);
                UserInfoResponse resp = (UserInfoResponse)JsonConvert.DeserializeObject(response, typeof(UserInfoResponse));
                // A null decode falls through to the generic failure message below. A non-200 code
                // shows the server's error instead.
                if (resp != null)
                {
                    if (resp.code == "200")
                    {
                        userInfoResponse = resp;
                        CoolMainContent.bLogin = true;
                        CoolMainContent.UserName = UserName = userInfoResponse.user_info.phone;
                        CoolMainContent.NickName = NickName = userInfoResponse.user_info.nickname;
                        SpaceSize = string.Format("{0}/{1}", userInfoResponse.user_info.used_space, userInfoResponse.user_info.space_size);

                        /*关闭倒计时*/
                        aTimer.Stop();
                        second = 60;
                        bEnable = true;
                        Content = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_GetCode");
                        /*************************************************/

                        LoginSuccess();
                        // Credentials are stored only after the server accepted them and only when
                        // remember-password is checked. The storage itself is done by
                        // MainWindow.WriteUsernameAndPassword.
                        if (bRememberPassword)
                        {
                            ((MainWindow)Application.Current.MainWindow).WriteUsernameAndPassword(username, password);
                            bBingDevice = true;
                        }
                        else
                            bBingDevice = false;

                        return true;
                    }
                    CoolMainContent.bLogin = false;
                    TimerMessageBox.Show(null, resp.error);
                    return false;
                }
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            catch (Exception e)
            {
                LogHelper.Info(this.GetType(), e.Message);
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
        }
        //根据登录的用户名，创建对应的文件夹
        private void CreateRecordDirectory(String username)
        {
            // The folder is the record root plus the MD5_32 hash of the username, so each account
            // gets its own directory. The path is published in CoolMainContent before the folder
            // is created.
            CoolMainContent.ElririaLoginUserRecordPath = CoolMainContent.ElririaRecordPath + @"\" + MD5Helper.MD5_32(username);
            // Directory.CreateDirectory also succeeds when the folder exists, so this check only
            // skips a redundant call.
            if (!Directory.Exists(CoolMainContent.ElririaLoginUserRecordPath))
                Directory.CreateDirectory(CoolMainContent.ElririaLoginUserRecordPath);
        }
        //删除记住的密码
        public void DeleteRememberPassword()
        {
            // Removes user.json under the main path; nothing happens when it is absent.
            String path = CoolMainContent.ElririaMainPath + @"\user.json";
            if (File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Writes the whole LoginRequest, password included, as JSON to user.json, replacing any
        /// previous file because File.Create truncates.
        /// </summary>
        public void RememberPassword(LoginRequest req)
        {
            String loginRequestJson = JsonConvert.SerializeObject(req);

            using (FileStream fs = File.Create(CoolMainContent.ElririaMainPath + @"\user.json"))
            {
                // The true flag of UTF8Encoding only affects GetPreamble; GetBytes returns no
                // byte-order mark, so the file holds just the JSON bytes.
                Byte[] info = new UTF8Encoding(true).GetBytes(loginRequestJson);
                fs.Write(info, 0, info.Length);
                fs.Close();
            }
        }
        //自动登录
        public bool AutoLogin(LoginRequest req)
        {
            // Replays a stored LoginRequest without touching the countdown. A null reply or an
            // exception just returns false with no message box; only a server error text is shown.
            try
            {
                String response = HttpHelper.GetInstance().PasswordLogin("https://api.laserhub.example/public/login", req);
                UserInfoResponse resp = (UserInfoResponse)JsonConvert.DeserializeObject(response, typeof(UserInfoResponse));
                if (resp != null)
                {
                    if (resp.code == "200")
                    {
                        userInfoResponse = resp;
                        CoolMainContent.bLogin = true;
                        CoolMainContent.UserName = UserName = userInfoResponse.user_info.phone;
                        CoolMainContent.NickName = NickName = userInfoResponse.user_info.nickname;
                        SpaceSize = string.Format("{0}/{1}", userInfoResponse.user_info.used_space, userInfoResponse.user_info.space_size);

                        LoginSuccess();
                        // An automatic login always sets bBingDevice true, as a remembered
                        // password login does.
                        bBingDevice = true;
                        return true;
                    }
                    else
                    {
                        bBingDevice = false;
                        CoolMainContent.bLogin = false;
                        TimerMessageBox.Show(null, resp.error);
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                LogHelper.Info(this.GetType(), e.Message);
                return false;
            }
            return false;
        }

        public void UpdateNewRecordNum()
        {
            // Reads the count fresh on each call and raises PropertyChanged through the setter.
            NewRecordNum = MeetRecordManagement.GetInstance().GetNewRecordNumber();
        }

        public void LoginSuccess()
        {
            // Order matters: the record folder is created and its path published in
            // CoolMainContent before the record count is read, and both rely on UserName already
            // holding the logged-in phone number.
            CreateRecordDirectory(UserName);
            UpdateNewRecordNum();

            // The poller checks once per second. It ends when the login flag turns false, or after
            // a single BingDevice call once a USB connection and a device serial are both present;
            // a failed bind is not retried.
            Thread bingDeviceTask = new Thread(() =>
            {
                while (true)
                {
                    if (!CoolMainContent.bLogin)
                        break;

                    if (CoolMainContent.bUsbConnected && !String.IsNullOrEmpty(CoolMainContent.loginViewModel.DeviceSn))
                    {
                        BingDevice();
                        break;
                    }
                    Thread.Sleep(1000);
                }
            });
            // As a background thread it does not keep the process alive at exit.
            bingDeviceTask.IsBackground = true;
            bingDeviceTask.Start();
        }

        /// <summary>
        /// 微信登录： 绑定微信
        /// </summary>
        /// <param name="phone"></param>
        /// <param name="captcha"></param>
        /// <param name="openid"></param>
        /// <returns></returns>
        public bool BingPhonebyCaptcha(String phone, String captcha, String openid)
        {
            // Links a phone to a WeChat openid using an SMS code. On success the reply is handled
            // like the other logins, but bBingDevice keeps its previous value.
            BingPhoneRequest req = new BingPhoneRequest();
            req.phone = phone;
            req.captcha = captcha;
            req.openid = openid;
            String response = HttpHelper.GetInstance().BingPhoneWechat("https://api.laserhub.example/wechat/binding_phone", req);
            UserInfoResponse resp = (UserInfoResponse)JsonConvert.DeserializeObject(response, typeof(UserInfoResponse));
            if (resp == null)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            if (resp.code == "200")
            {
                userInfoResponse = resp;
                CoolMainContent.bLogin = true;
                CoolMainContent.UserName = UserName = userInfoResponse.user_info.phone;
                CoolMainContent.NickName = NickName = userInfoResponse.user_info.nickname;
                SpaceSize = string.Format("{0}/{1}", userInfoResponse.user_info.used_space, userInfoResponse.user_info.space_size);

                /*关闭倒计时*/
                aTimer.Stop();
                second = 60;
                bEnable = true;
                Content = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_GetCode");
                /*************************************************/

                LoginSuccess();
                return true;
            }
            CoolMainContent.bLogin = false;
            TimerMessageBox.Show(null, resp.error);
            return false;
        }

        public bool ModifyPassword(String oldPw, String newPw1, String newPw2)
        {
            ModifyPasswordRequest req = new ModifyPasswordRequest();
            req.old_pwd = oldPw;
            req.new_pwd = newPw1;
            req.new_pwd1 = newPw2;
            // Needs userInfoResponse from a successful login for its token. With no try block, a
            // null userInfoResponse or a transport exception reaches the caller, and both new
            // passwords are sent as given with no local comparison.
            String response = HttpHelper.GetInstance().ModifyPassword("https://api.laserhub.example/cms/reset_password", userInfoResponse.access_token, req);
            BaseResponse resp = (BaseResponse)JsonConvert.DeserializeObject(response, typeof(BaseResponse));
            if (resp == null)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            if (resp.code == "200")
            {
                TimerMessageBox.Show(null, resp.message);
                return true;
            }
            TimerMessageBox.Show(null, resp.error);
            return false;
        }

        public void BingDevice()
        {
            try
            {
                BingDeviceRequest req = new BingDeviceRequest();
                req.device_id = CoolMainContent.loginViewModel.DeviceSn;
                // The device serial and user id come from CoolMainContent.loginViewModel, while
                // the token comes from this instance's userInfoResponse.
                req.user_id = CoolMainContent.loginViewModel.userInfoResponse.user_info.id;
                String response = HttpHelper.GetInstance().BingDevice("https://api.laserhub.example/device/binding_device", userInfoResponse.access_token, req);
                BaseResponse resp = (BaseResponse)JsonConvert.DeserializeObject(response, typeof(BaseResponse));
                // Every outcome here is only logged. Nothing is shown to the user and nothing is
                // returned, so the poller cannot tell success from failure.
                if (resp == null)
                    return;
                if (resp.code == "200")
                {
                    LogHelper.Info(this.GetType(), "设备绑定成功");
                    return;
                }
                LogHelper.Info(this.GetType(), resp.error);
            }
            catch (Exception e)
            {
                LogHelper.Info(this.GetType(), e.Message);
            }
        }

        public bool SubmitBug(String content)
        {
            SubmitBugRequest submitBugReq = new SubmitBugRequest();
            submitBugReq.context = content;
            // The user id is read through CoolMainContent.loginViewModel and the token from this
            // instance. Success is only logged, while a failure shows a message box.
            submitBugReq.user_id = CoolMainContent.loginViewModel.userInfoResponse.user_info.id;
            String response = HttpHelper.GetInstance().SubmitBug("https://api.laserhub.example/device/bug_feedback", userInfoResponse.access_token, submitBugReq);
            BaseResponse submitBugResponse = (BaseResponse)JsonConvert.DeserializeObject(response, typeof(BaseResponse));
            if (submitBugResponse == null)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            if (submitBugResponse.code == "200")
            {
                LogHelper.Info(this.GetType(), "提交反馈成功");
                return true;
            }
            TimerMessageBox.Show(null, submitBugResponse.error);
            return false;
        }

        public bool GetResetPhoneCaptcha(String phone)
        {
            GetPhoneCaptchaRequest req = new GetPhoneCaptchaRequest();
            req.phone = phone;
            // Same flow as PhoneLogin_GetPhoneCaptcha but against the reset-code endpoint, so both
            // share one countdown and one button state.
            String response = HttpHelper.GetInstance().GetPhoneCaptcha("https://api.laserhub.example/public/send-captcha", req);
            BaseResponse resp = (BaseResponse)JsonConvert.DeserializeObject(response, typeof(BaseResponse));
            if (resp == null)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            if (resp.code == "200")
            {
                aTimer.Start();    //启动定时器  
                bEnable = false;
                TimerMessageBox.Show(null, resp.message);
                return true;
            }
            TimerMessageBox.Show(null, resp.error);
            return false;
        }

        public bool ResetPhoneConfirm(String phone, String captcha, String newPw1, String newPw2)
        {
            ResetPasswordRequest req = new ResetPasswordRequest();
            req.phone = phone;
            req.captcha = captcha;
            req.password = newPw1;
            req.verify_password = newPw2;
            // Sends the SMS code with both new passwords as given. Only on success is the
            // countdown stopped and the button restored; after a failure the countdown keeps
            // running.
            String response = HttpHelper.GetInstance().ResetPhoneConfirm("https://api.laserhub.example/public/reset-password", req);
            BaseResponse resp = (BaseResponse)JsonConvert.DeserializeObject(response, typeof(BaseResponse));
            if (resp == null)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            if (resp.code == "200")
            {
                /*关闭倒计时*/
                aTimer.Stop();
                second = 60;
                bEnable = true;
                Content = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_GetCode");
                /*************************************************/

                TimerMessageBox.Show(null, resp.message);
                return true;
            }
            TimerMessageBox.Show(null, resp.error);
            return false;
        }

        public bool ResetUserInfo(String newName)
        {
            ResetUserInfoRequest req = new ResetUserInfoRequest();
            req.nickname = newName;
            String response = HttpHelper.GetInstance().ResetUserInfo("https://api.laserhub.example/cms/reset_user_info", userInfoResponse.access_token, req);
            BaseResponse resp = (BaseResponse)JsonConvert.DeserializeObject(response, typeof(BaseResponse));
            if (resp == null)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                return false;
            }
            if (resp.code == "200")
            {
                // The local nickname copies change only after the server confirms: the bound
                // NickName, CoolMainContent and the stored reply, so later reads agree.
                CoolMainContent.NickName = NickName = newName;
                userInfoResponse.user_info.nickname = newName;
                TimerMessageBox.Show(null, resp.message);
                return true;
            }
            TimerMessageBox.Show(null, resp.error);
            return false;
        }
    }
}
