/*
 * Drives a borderless WPF login window whose pages are overlapping panels, switched only by
 * setting their Visibility. Side radio buttons pick a top-level section. Inside the login section,
 * buttons move among the password, SMS-code, WeChat QR, phone-binding, reset, change-password and
 * user-info pages. Each action checks its inputs locally and writes localized messages into
 * matching TextBlocks, and it moves on only when the shared CoolMainContent.loginViewModel returns
 * true. WeChat login runs through the embedded WebBrowser: a page load extracts the QR image and
 * sets bShowQRcode, and the next navigation is read as the login result. The static
 * CoolMainContent.bLogin decides which page the account section shows.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.View.Msg;
using CymeTia.View.Tool;
using CymeTia.ViewModel;
using MSHTML;
using log4net;
using Newtonsoft.Json;
using System;
using System.Device.Location;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using System.Windows.Navigation;
using CymeTia.Model.Entity.Response.Wechat;
using System.IO;
using System.Diagnostics;

namespace CymeTia.View.Http
{
    /// <summary>
    /// LoginWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LoginWindow : Window
    {
        /// <summary>
        /// Created lazily on the first WeChat button click. web_Navigating and web_LoadCompleted
        /// both call into it, so they rely on the WeChat page having been opened first.
        /// </summary>
        WechatLoginHelper wechatLoginHelper = null;
        
        /// <summary>
        /// Holds the tip animation built by SetGif. It stays null until SetGif runs, which is why
        /// every tab handler tests it before starting or stopping playback.
        /// </summary>
        GifImage gifImage = null;
        /// <summary>
        /// Set by web_LoadCompleted once a QR page is shown, and cleared after a result is handled
        /// or a new QR page is requested. Only while it is true does web_Navigating treat a
        /// navigation as the scan result.
        /// </summary>
        private bool bShowQRcode = false;
        /// <summary>
        /// Kept and reused across clicks, so this login window opens at most one local-record
        /// window.
        /// </summary>
        LocalRecordWindow local = null;
        public LoginWindow()
        {
            InitializeComponent();
            // Every binding in this window resolves against the single static view model, not a
            // per-window instance, so values set by other code show up here.
            this.DataContext = CoolMainContent.loginViewModel;
            // Primes the SMS button text with the localized prompt before the window is first
            // shown.
            CoolMainContent.loginViewModel.Content = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_GetVerificatioCode");
            // Setting IsChecked in code raises rb_UserInfo_Checked, so the window opens on the
            // account section with the page chosen by the login flag.
            rb_UserInfo.IsChecked = true;
            tb_ver.Text = CoolMainContent.Version;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }
        /// <summary>
        /// Only asks the view model to refresh its record count; the window does no other setup
        /// here.
        /// </summary>
        public void InitData()
        {
            CoolMainContent.loginViewModel.UpdateNewRecordNum();
        }

        //setting语言后调用这个函数，刷新操作提示图片
        public void SetGif()
        {
            // Drops the previous animation control before the new one is added, so repeated
            // language changes don't stack images.
            Page_OperationTip.Children.Clear();
            // Only the UI culture name picks the language branch. After lower-casing, "zh-CN" and
            // "zh-TW" both select the Chinese images, and every other culture uses the English
            // set.
            string lang = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.ToLower();
            string name = "";
            if (lang == "zh-cn" || lang == "zh-tw")//增加多个语言
            {
                // The device model picks the variant: A9 and A9M share one file, and any model not
                // listed gets the generic image. For example, a zh-TW UI with an A9M device loads
                // Langs\meetopt_A9.gif under the current directory.
                if (CoolMainContent.DeviceModel == eDevicemodel.A16)
                {
                    // Paths are built from Environment.CurrentDirectory, so they follow the
                    // process working directory rather than the executable's folder.
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_A16.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A9 || CoolMainContent.DeviceModel == eDevicemodel.A9M)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_A9.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A12M)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_A12M.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A20)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_A20.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A10)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_A10.gif";
                }
                else
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt.gif";
                }
            }
            else
            {
                // Same model mapping as the branch above, with an _en infix. An en-US UI with an
                // A20 device, for instance, loads meetopt_en_A20.gif.
                if (CoolMainContent.DeviceModel == eDevicemodel.A16)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_en_A16.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A9 || CoolMainContent.DeviceModel == eDevicemodel.A9M)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_en_A9.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A12M)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_en_A12M.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A20)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_en_A20.gif";
                }
                else if (CoolMainContent.DeviceModel == eDevicemodel.A10)
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_en_A10.gif";
                }
                else
                {
                    name = Environment.CurrentDirectory + "\\Langs\\meetopt_en.gif";
                }
            }
            // Every culture and model pair yields a file name, so a fresh control is created on
            // each call.
            gifImage = new GifImage(name);
            Page_OperationTip.Children.Add(gifImage);
            // Starts playback only if the tips tab is already open. Otherwise
            // rb_operationTip_Checked starts it when that tab is chosen.
            if (Page_OperationTip.Visibility == Visibility.Visible)
            {
                gifImage.StartAnimate();
            }


        }

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the borderless window by this border. DragMove works only while
            // the left mouse button is held down.
            DragMove();
        }
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hides rather than closes, so the same instance and its page state remain available
            // to be shown again.
            Hide();
        }

        private void rb_UserInfo_Checked(object sender, RoutedEventArgs e)
        {
            // Shows the login container and hides the SMS and WeChat sub-pages. Either the
            // user-info page or the password page is then made visible from the login flag, and
            // the other one is not changed here.
            LoginPage.Visibility = Visibility.Visible;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Hidden;
            if (CoolMainContent.bLogin)
            {
                Page_UserInfo.Visibility = Visibility.Visible;
                
            }
            else
            {
                Page_AccountPassword.Visibility = Visibility.Visible;
               
            }
            Page_DeviceInfo.Visibility = Visibility.Hidden;
            Page_MessageNotification.Visibility = Visibility.Hidden;
            Page_Bug.Visibility = Visibility.Hidden;
            Page_OperationTip.Visibility = Visibility.Hidden;
            // Stops the tips animation whenever another tab takes over, so it only plays while its
            // panel is visible.
            if (gifImage != null)
            {
                gifImage.StopAnimate();
            }
        }

        private void rb_DeviceInfo_Checked(object sender, RoutedEventArgs e)
        {
            // Each tab handler hides every top-level panel but its own. The sub-pages inside
            // LoginPage keep whatever visibility they had.
            LoginPage.Visibility = Visibility.Hidden;
            Page_DeviceInfo.Visibility = Visibility.Visible;
            Page_MessageNotification.Visibility = Visibility.Hidden;
            Page_Bug.Visibility = Visibility.Hidden;
            Page_OperationTip.Visibility = Visibility.Hidden;
            if (gifImage != null)
            {
                gifImage.StopAnimate();
            }
        }

        private void rb_Message_Checked(object sender, RoutedEventArgs e)
        {
            LoginPage.Visibility = Visibility.Hidden;
            Page_DeviceInfo.Visibility = Visibility.Hidden;
            Page_MessageNotification.Visibility = Visibility.Visible;
            Page_Bug.Visibility = Visibility.Hidden;
            Page_OperationTip.Visibility = Visibility.Hidden;
            if (gifImage != null)
            {
                gifImage.StopAnimate();
            }
        }

        private void rb_bug_Checked(object sender, RoutedEventArgs e)
        {
            LoginPage.Visibility = Visibility.Hidden;
            Page_DeviceInfo.Visibility = Visibility.Hidden;
            Page_MessageNotification.Visibility = Visibility.Hidden;
            Page_Bug.Visibility = Visibility.Visible;
            Page_OperationTip.Visibility = Visibility.Hidden;
            if (gifImage != null)
            {
                gifImage.StopAnimate();
            }
        }

        private void rb_operationTip_Checked(object sender, RoutedEventArgs e)
        {
            // This is the only tab handler that resumes the animation, reusing the control SetGif
            // created.
            LoginPage.Visibility = Visibility.Hidden;
            Page_DeviceInfo.Visibility = Visibility.Hidden;
            Page_MessageNotification.Visibility = Visibility.Hidden;
            Page_Bug.Visibility = Visibility.Hidden;
            Page_OperationTip.Visibility = Visibility.Visible;
            if (gifImage != null)
            {
                gifImage.StartAnimate();
            }
        }

        private void ClearErrorText()
        {
            // Blanks the validation messages of every login-related page, so stale errors don't
            // wait on a page the user returns to.
            tb_phoneError.Text = string.Empty;
            tb_CaptchaError.Text = string.Empty;

            tb_usernameError.Text = string.Empty;
            tb_passwordError.Text = string.Empty;

            tb_ResetPhoneError.Text = string.Empty;
            tb_ResetCaptchaError.Text = string.Empty;
            tb_resetPassword1Error.Text = string.Empty;
            tb_resetPassword2Error.Text = string.Empty;

            tb_oldPasswordError.Text = string.Empty;
            tb_newPassword1Error.Text = string.Empty;
            tb_newPassword2Error.Text = string.Empty;

            tb_bingCapchaError.Text = string.Empty;
            tb_bingPhoneError.Text = string.Empty;
        }

        //获取手机验证码
        private void GetPhoneCaptcha_Click(object sender, RoutedEventArgs e)
        {
            // Only an empty field is caught here; any other value is passed to the view model as
            // typed.
            if (string.IsNullOrEmpty(tb_phone.Text))
            {
                tb_phoneError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhoneEmpty");
                return;
            }
            // Messages are cleared only on success; after a failure the earlier text stays on
            // screen.
            if (CoolMainContent.loginViewModel.PhoneLogin_GetPhoneCaptcha(tb_phone.Text))
            {
                ClearErrorText();
            }
        }
        //验证码登录
        private void CaptchaLogin_Click(object sender, RoutedEventArgs e)
        {
            // Checks run in order and stop at the first empty field, so each click shows at most
            // one message.
            if (string.IsNullOrEmpty(tb_phone.Text))
            {
                tb_phoneError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhoneEmpty");
                return;
            }
            if (string.IsNullOrEmpty(tb_Captcha.Text))
            {
                tb_CaptchaError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_VerificationEmpty");
                return;
            }

            // On success the form is wiped and LoginSuccess moves to the user-info page.
            if (CoolMainContent.loginViewModel.PhoneCaptchaLogin(tb_phone.Text, tb_Captcha.Text))
            {
                ClearErrorText();
                ClearEmtyTextBox();
                LoginSuccess();

            }
        }
        //密码登录
        private void PasswordLogin_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tb_username.Text))
            {
                // The user-name field reuses the empty-phone message, so the shown text treats the
                // account name as a phone number.
                tb_usernameError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhoneEmpty");
                return;
            }
            // The PasswordBox is read through Password; an empty value never reaches the view
            // model.
            if (string.IsNullOrEmpty(tb_password.Password))
            {
                tb_passwordError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PwEmpty");
                return;
            }


            if (CoolMainContent.loginViewModel.PasswordLogin(tb_username.Text, tb_password.Password))
            {
                ClearErrorText();
                ClearEmtyTextBox();
                LoginSuccess();
                // Resets the avatar to the bundled default image, replacing any WeChat avatar left
                // from an earlier session.
                wechatHead.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Images/login/head.png"));
            }

        }


        // 禁止弹出web页面，加载图片静默加载
        private void SetWebBrowserSilent(WebBrowser webBrowser, bool silent)
        {
            // WPF's WebBrowser exposes no Silent property, so reflection reaches the private COM
            // browser field. If the field is absent, or the COM object does not exist yet, the
            // method returns without doing anything.
            var fiComWebBrowser = typeof(WebBrowser).GetField("_axIWebBrowser2", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (fiComWebBrowser == null) return;
            var objComWebBrowser = fiComWebBrowser.GetValue(webBrowser);
            if (objComWebBrowser == null) return;
            // Setting Silent on the underlying browser stops the loaded page from raising script
            // error and similar dialogs.
            objComWebBrowser.GetType().InvokeMember("Silent", System.Reflection.BindingFlags.SetProperty, null, objComWebBrowser, new object[] { silent });
        }

        private void web_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // Runs on every navigation and silences the browser each time. Only while a QR code is
            // shown is the target URL read as the login callback.
            SetWebBrowserSilent(web, true);

            string url = e.Uri.ToString();
            if (bShowQRcode == true)
            {
                // The helper turns the redirect URL into a JSON string that is deserialized here.
                // If the result is null, the flag stays set and the navigation goes ahead.
                string strResult = wechatLoginHelper.GetWechatUserInfo(url);
                WechatUserInfoResponse resultObj = (WechatUserInfoResponse)JsonConvert.DeserializeObject(strResult, typeof(WechatUserInfoResponse));
                if (resultObj == null)
                {
                    return;
                }
                else
                {
                    // The code is compared as the string "200", not as a number.
                    if (resultObj.code == "200")
                    {
                        CoolMainContent.loginViewModel.wechatUserInfoResponse = resultObj;

                        //更新UIUserinfo信息，
                        if (resultObj.need_binding == true)
                        {
                            Page_WechatLogin.Visibility = Visibility.Hidden;
                            Page_bingPhone.Visibility = Visibility.Visible;
                        }
                        else
                        {
                            // Creates the user record if no earlier login made one, then copies
                            // the tokens and profile from the WeChat response into it.
                            if (CoolMainContent.loginViewModel.userInfoResponse == null)
                            {
                                CoolMainContent.loginViewModel.userInfoResponse = new Model.Entity.Response.UserInfoResponse();
                            }
                            CoolMainContent.loginViewModel.userInfoResponse.access_token = resultObj.access_token;
                            CoolMainContent.loginViewModel.userInfoResponse.refresh_token = resultObj.refresh_token;
                            CoolMainContent.loginViewModel.userInfoResponse.user_info = resultObj.user_info;
                            // The chained assignment stores the phone number both in the static
                            // field and in the view model.
                            CoolMainContent.UserName = CoolMainContent.loginViewModel.UserName = resultObj.user_info.phone;

                            // Formats the space as used/total; for example, used 120 and size 1024
                            // give "120/1024".
                            CoolMainContent.loginViewModel.SpaceSize = string.Format("{0}/{1}", CoolMainContent.loginViewModel.userInfoResponse.user_info.used_space, CoolMainContent.loginViewModel.userInfoResponse.user_info.space_size);

                            Page_WechatLogin.Visibility = Visibility.Hidden;
                            Page_UserInfo.Visibility = Visibility.Visible;

                            // The avatar is loaded directly from the remote address in the
                            // response.
                            wechatHead.Source = BitmapFrame.Create(new Uri(resultObj.data.headimgurl), BitmapCreateOptions.None, BitmapCacheOption.Default);
                            
                            CoolMainContent.NickName = CoolMainContent.loginViewModel.NickName = CoolMainContent.loginViewModel.userInfoResponse.user_info.nickname;
                            // This flag is what rb_UserInfo_Checked later reads to show the user
                            // page instead of the login form.
                            CoolMainContent.bLogin = true;
                            CoolMainContent.loginViewModel.LoginSuccess();
                        }
                        // Cleared after any "200" response, whether or not binding is needed.
                        CoolMainContent.loginViewModel.bBingDevice = false;
                    }
                    else
                    {
                        // Any other code shows the server's message, and the navigation is still
                        // cancelled below.
                        System.Windows.MessageBox.Show(resultObj.message, "ElriRia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    }
                    // The flag is cleared after any parsed response, success or server error.
                    // Later navigations are then ignored until another QR page load sets it again.
                    // The redirect itself is cancelled, so its page never reaches web_LoadCompleted.
                    bShowQRcode = false;
                    e.Cancel = true;
                }

            }
        }
        
        private void btn_WechatLogin_Click(object sender, RoutedEventArgs e)
        {
            // Switches to the WeChat page and creates the helper once. It then loads the QR page
            // and clears the flag, so only the coming page load sets it again.
            Page_AccountPassword.Visibility = Visibility.Hidden;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Visible;

            if (wechatLoginHelper == null)
            {
                wechatLoginHelper = new WechatLoginHelper(null);
            }

            web.Navigate(new Uri(wechatLoginHelper.GetWechatQRUrl()));
            bShowQRcode = false;
        }


        private void web_LoadCompleted(object sender, NavigationEventArgs e)
        {
            //加载完成事件
            string strDoucument = (this.web.Document as MSHTML.HTMLDocument).body.innerHTML;//获取web网页的html内容  
            string url = wechatLoginHelper.GetWechatLoginQRUrl(strDoucument);//获取二维码图片链接  
            image_QRCode.Source = BitmapFrame.Create(new Uri(url), BitmapCreateOptions.None, BitmapCacheOption.Default);
            bShowQRcode = true;

        }
        public void WechatLogoinResult(WechatUserInfo response)
        {
            // Marshals to the application dispatcher with a blocking Invoke, so it can be called
            // from any thread and returns only after the page has switched.
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Page_AccountPassword.Visibility = Visibility.Hidden;
                Page_PhoneLogin.Visibility = Visibility.Hidden;
                Page_WechatLogin.Visibility = Visibility.Hidden;
                Page_UserInfo.Visibility = Visibility.Visible;
                wechatHead.Source = BitmapFrame.Create(new Uri(response.headimgurl), BitmapCreateOptions.None, BitmapCacheOption.Default);
                // Sets only the flag and the avatar; unlike web_Navigating, it does not call the
                // view model's LoginSuccess.
                CoolMainContent.bLogin = true;
            }));
        }

        private void btnWechatReturn_Click(object sender, RoutedEventArgs e)
        {
            // Goes back from WeChat to the password page and leaves the browser and bShowQRcode as
            // they were.
            Page_AccountPassword.Visibility = Visibility.Visible;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Hidden;
        }

        private void btnBingPhoneReturn_Click(object sender, RoutedEventArgs e)
        {
            Page_AccountPassword.Visibility = Visibility.Visible;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Hidden;
            Page_bingPhone.Visibility = Visibility.Hidden;
            // Also wipes the form fields, dropping any partly typed binding phone and code.
            ClearEmtyTextBox();
        }

        //绑定手机号
        private void GetBingPhoneCaptcha_Click(object sender, RoutedEventArgs e)
        {
            // Reuses the view model's SMS-login code request for the phone that is to be bound.
            if (string.IsNullOrEmpty(tb_bingPhone.Text))
            {
                tb_bingPhoneError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhoneEmpty");
                return;
            }
            if (CoolMainContent.loginViewModel.PhoneLogin_GetPhoneCaptcha(tb_bingPhone.Text))
            {
                ClearErrorText();
            }
        }

        private void BingPhoneConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Here the code is checked before the phone, the reverse of the other forms, so an
            // empty code is reported first.
            if (string.IsNullOrEmpty(tb_bingCaptcha.Text))
            {
                tb_bingCapchaError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_VerificationEmpty");
                return;
            }
            if (string.IsNullOrEmpty(tb_bingPhone.Text))
            {
                tb_bingPhoneError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhoneEmpty");
                return;
            }

            // The openid and avatar come from wechatUserInfoResponse, so this depends on
            // web_Navigating having stored a response first.
            if (CoolMainContent.loginViewModel.BingPhonebyCaptcha(tb_bingPhone.Text, tb_bingCaptcha.Text, CoolMainContent.loginViewModel.wechatUserInfoResponse.data.openid))
            {
                ClearErrorText();
                ClearEmtyTextBox();
                wechatHead.Source = BitmapFrame.Create(new Uri(CoolMainContent.loginViewModel.wechatUserInfoResponse.data.headimgurl), BitmapCreateOptions.None, BitmapCacheOption.Default);
                // Marks the session as logged in directly, then LoginSuccess moves to the
                // user-info page.
                CoolMainContent.bLogin = true;
                LoginSuccess();
            }

        }

        private void GetResetPhoneCaptcha_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(tb_ResetPhone.Text))
            {
                tb_ResetPhoneError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhoneEmpty");
                return;
            }
            // The reset flow requests its code through a separate view-model call, not the login
            // one.
            if (CoolMainContent.loginViewModel.GetResetPhoneCaptcha(tb_ResetPhone.Text))
            {
                ClearErrorText();
            }
        }
        private void ResetPhoneConfirm_Click(object sender, RoutedEventArgs e)
        {
            // Validation runs phone, code, first password, second password, then equality; a
            // mismatch is reported under the second field.
            if (string.IsNullOrEmpty(tb_ResetPhone.Text))
            {
                tb_ResetPhoneError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PhoneEmpty");
                return;
            }
            if (string.IsNullOrEmpty(tb_ResetCaptcha.Text))
            {
                tb_ResetCaptchaError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_VerificationEmpty");
                return;
            }

            if (string.IsNullOrEmpty(tb_resetPassword1.Password))
            {
                tb_resetPassword1Error.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PwEmpty");
                return;
            }
            if (string.IsNullOrEmpty(tb_resetPassword2.Password))
            {
                tb_resetPassword2Error.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_PwEmpty");
                return;
            }
            if (tb_resetPassword1.Password != tb_resetPassword2.Password)
            {
                tb_resetPassword2Error.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_TwoPwNotSame");
                return;
            }

            // On success the view returns to the password page, so the user signs in again with
            // the new password.
            if (CoolMainContent.loginViewModel.ResetPhoneConfirm(tb_ResetPhone.Text, tb_ResetCaptcha.Text, tb_resetPassword1.Password, tb_resetPassword2.Password))
            {
                Page_ResetPassword.Visibility = Visibility.Hidden;
                Page_AccountPassword.Visibility = Visibility.Visible;
                ClearEmtyTextBox();
                ClearErrorText();
            }
        }
        private void btnModifPwReturn_Click(object sender, RoutedEventArgs e)
        {
            // Goes back from change-password to user info and keeps the login state.
            Page_ModidfyPassword.Visibility = Visibility.Hidden;
            Page_UserInfo.Visibility = Visibility.Visible;
            ClearEmtyTextBox();
            ClearErrorText();
        }

        private void btn_ModifyPassword_Click(object sender, RoutedEventArgs e)
        {
            // Hides every login sub-page except the change page, which opens with empty fields and
            // messages.
            Page_AccountPassword.Visibility = Visibility.Hidden;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Hidden;
            Page_bingPhone.Visibility = Visibility.Hidden;
            Page_UserInfo.Visibility = Visibility.Hidden;
            Page_ModidfyPassword.Visibility = Visibility.Visible;
            ClearEmtyTextBox();
            ClearErrorText();
        }
        private void btn_ModifyPasswordConfig_Click(object sender, RoutedEventArgs e)
        {
            // Only emptiness is checked here; the two new values are not compared, and all three
            // go to the view model as typed.
            if (string.IsNullOrEmpty(tb_oldPassword.Text))
            {
                tb_oldPasswordError.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_OldPWEmpty");
                return;
            }
            if (string.IsNullOrEmpty(tb_newPassword1.Text))
            {
                tb_newPassword1Error.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_NewPWEmpty");
                return;
            }
            if (string.IsNullOrEmpty(tb_newPassword2.Text))
            {
                tb_newPassword2Error.Text = CommonViewModel.Current.LanguageDefn.GetTextValue("Text_NewPWEmpty");
                return;
            }
            if (CoolMainContent.loginViewModel.ModifyPassword(tb_oldPassword.Text, tb_newPassword1.Text, tb_newPassword2.Text))
            {
                ClearErrorText();
                ClearEmtyTextBox();
                Page_ModidfyPassword.Visibility = Visibility.Hidden;
                Page_AccountPassword.Visibility = Visibility.Visible;

                // A successful change clears the local login flag and shows the password page, so
                // the next login uses the new password.
                CoolMainContent.bLogin = false;
            }
        }

        /// <summary>
        /// 账号密码登录界面，根据是否登录，进行不同的按钮操作
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_AccountPasswordLogin_Click(object sender, RoutedEventArgs e)
        {
            // Acts on the current login state: when logged in it shows the user page through
            // LoginSuccess, and otherwise it returns to the password page.
            ClearErrorText();
            if (CoolMainContent.bLogin)
            {
                LoginSuccess();
            }
            else
            {
                ExitLogin();
            }
        }
        private void btn_PhoneLogin_Click(object sender, RoutedEventArgs e)
        {
            // Switches only the three entry pages; the reset, binding and user-info pages keep
            // their visibility.
            ClearErrorText();
            Page_AccountPassword.Visibility = Visibility.Hidden;
            Page_PhoneLogin.Visibility = Visibility.Visible;
            Page_WechatLogin.Visibility = Visibility.Hidden;
        }
        private void btn_resetPassword_Click(object sender, RoutedEventArgs e)
        {
            // Opens the reset page over the entry pages with no leftover messages.
            ClearErrorText();
            Page_AccountPassword.Visibility = Visibility.Hidden;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Hidden;
            Page_ResetPassword.Visibility = Visibility.Visible;
        }

        #region filemanager account

        private void Btn_OpenLocalRecordClick(object sender, RoutedEventArgs e)
        {
            if (local == null)
            {
                local = new LocalRecordWindow();
            }
            // Owner is reassigned and the data reloaded on every click, so a reused window shows
            // current records.
            local.Owner = this;
            local.InitData();
            local.Show();
        }
        #endregion

        #region 问题反馈、操作提示
        private void ClearBugInfo() {

            // Unchecks all twelve category boxes and empties both text fields, ready for a new
            // report.
            softwareBug1.IsChecked = false;
            softwareBug2.IsChecked = false;
            softwareBug3.IsChecked = false;
            softwareBug4.IsChecked = false;
            softwareBug5.IsChecked = false;
            softwareBug6.IsChecked = false;

            hardwareBug1.IsChecked = false;
            hardwareBug2.IsChecked = false;
            hardwareBug3.IsChecked = false;
            hardwareBug4.IsChecked = false;
            hardwareBug5.IsChecked = false;
            hardwareBug6.IsChecked = false;

            tb_Content.Text = string.Empty;
            tb_Contact.Text = string.Empty;
        }
        //问题反馈
        private void btn_SubmitBug_Click(object sender, RoutedEventArgs e)
        {
            // Builds a four-line plain-text report: software items, hardware items, the free
            // description, then the contact. Each checked box appends its label and a comma, so a
            // line with one checked box ends in that label, a trailing comma and a newline.
            string bugcontent = string.Empty;
            bugcontent += "1.软件问题：";
            // IsChecked is a nullable bool, so comparing with true treats both unchecked and
            // indeterminate as not selected.
            if (softwareBug1.IsChecked == true)
            {
                bugcontent += "无法上传,";
            }
            if (softwareBug2.IsChecked == true)
            {
                bugcontent += "分享失败,";
            }
            if (softwareBug3.IsChecked == true)
            {
                bugcontent += "界面不美观,";
            }
            if (softwareBug4.IsChecked == true)
            {
                bugcontent += "不流畅，卡顿,";
            }
            if (softwareBug5.IsChecked == true)
            {
                bugcontent += "软件崩溃无反应,";
            }
            if (softwareBug6.IsChecked == true)
            {
                bugcontent += "其他建议,";
            }
            bugcontent += "\n";

            bugcontent += "2.硬件问题：";
            if (hardwareBug1.IsChecked == true)
            {
                bugcontent += "按键无反应,";
            }
            if (hardwareBug2.IsChecked == true)
            {
                bugcontent += "连接不稳定,";
            }
            if (hardwareBug3.IsChecked == true)
            {
                bugcontent += "无法充电,";
            }
            if (hardwareBug4.IsChecked == true)
            {
                bugcontent += "死机,";
            }
            if (hardwareBug5.IsChecked == true)
            {
                bugcontent += "无法识别,";
            }
            if (hardwareBug6.IsChecked == true)
            {
                bugcontent += "其他建议,";
            }
            bugcontent += "\n";

            bugcontent += "3.问题描述：";
            // The description and contact are taken as typed, even when empty.
            bugcontent = bugcontent + tb_Content.Text + "\n";

            bugcontent += "4.联系方式：";
            bugcontent = bugcontent + tb_Contact.Text + "\n";


            // After a failed submit the inputs are kept for another try. After success they are
            // cleared only once the modal confirmation has been closed.
            if (CoolMainContent.loginViewModel.SubmitBug(bugcontent))
            {
                SubmitBugMessageBox box = new SubmitBugMessageBox();
                box.Owner = this;
                box.ShowDialog();

                ClearBugInfo();

            }
        }
        #endregion

        public void LoginSuccess()
        {
            // Queues the page switch with BeginInvoke, so it can run after the caller has
            // returned. It also unchecks the save-password and acceptance boxes, so they start
            // cleared on the next visit.
            this.Dispatcher.BeginInvoke(new Action(() =>
            {
                Page_AccountPassword.Visibility = Visibility.Hidden;
                Page_PhoneLogin.Visibility = Visibility.Hidden;
                Page_WechatLogin.Visibility = Visibility.Hidden;
                Page_UserInfo.Visibility = Visibility.Visible;
                Page_bingPhone.Visibility = Visibility.Hidden;

                cb_savePassword.IsChecked = false;
                cb_isAccept_pw.IsChecked = false;
                cb_isAccept_Cap.IsChecked = false;
            }));
        }

        private void ExitLogin()
        {
            // Only switches pages. Clearing the flag and user name is left to the caller, such as
            // btnExitLogin_Click.
            Page_AccountPassword.Visibility = Visibility.Visible;
            Page_UserInfo.Visibility = Visibility.Hidden;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Hidden;
        }

        private void ClearEmtyTextBox()
        {
            // Clears the inputs of every form but only some error texts, so callers pair it with
            // ClearErrorText when the messages must go too.
            tb_username.Text = "";
            tb_usernameError.Text = "";
            tb_password.Password = "";
            tb_passwordError.Text = "";

            tb_phone.Text = "";
            tb_Captcha.Text = "";
            tb_phoneError.Text = "";
            tb_CaptchaError.Text = "";

            tb_bingPhone.Text = "";
            tb_bingCaptcha.Text = "";

            tb_oldPassword.Text = "";
            tb_newPassword1.Text = "";
            tb_newPassword2.Text = "";

            tb_ResetPhone.Text = "";
            tb_ResetCaptcha.Text = "";
            tb_resetPassword1.Password = "";
            tb_resetPassword2.Password = "";
        }

        private void btnResetPwReturn_Click(object sender, RoutedEventArgs e)
        {
            // Goes back from reset to the password page and empties all form fields.
            Page_AccountPassword.Visibility = Visibility.Visible;
            Page_PhoneLogin.Visibility = Visibility.Hidden;
            Page_WechatLogin.Visibility = Visibility.Hidden;
            Page_ResetPassword.Visibility = Visibility.Hidden;
            ClearEmtyTextBox();
        }

        private void btnExitLogin_Click(object sender, RoutedEventArgs e)
        {
            // The session ends only on an explicit true from the dialog; false or null leaves it
            // unchanged.
            bool? showb = MyMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_SureExitLogin"));
            if (showb == true)
            {
                CoolMainContent.bLogin = false;
                CoolMainContent.loginViewModel.UserName = string.Empty;

                CoolMainContent.loginViewModel.bBingDevice = false;

                ExitLogin();
            }
        }


        private void btn_ModifyName_Click(object sender, RoutedEventArgs e)
        {
            // Opens the rename dialog modally, seeded with the current nickname, so a user record
            // must already be loaded.
            ModifyText modest = new ModifyText(CoolMainContent.loginViewModel.userInfoResponse.user_info.nickname);
            modest.Owner = this;
            modest.ShowDialog();
        }
        
        private void Page_UserInfo_MouseDown(object sender, MouseButtonEventArgs e)
        {
        }


        private void tb_agreement_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the agreement document through the shell's default handler for web addresses.
            System.Diagnostics.Process.Start("http://doc.vendor.example/file/Agreement.pdf");
        }

        private void tb_PrivacyPolicy_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Opens the privacy document the same way as the agreement.
            System.Diagnostics.Process.Start("http://doc.vendor.example/file/PrivacyPolicy.pdf");
        }

        private void btnUnBing_Click(object sender, RoutedEventArgs e)
        {
            // After confirmation, writes empty credentials through the main window, which the cast
            // requires to be a MainWindow, then clears the binding flag.
            bool? showb = MyMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_UnBingWarn"));
            if (showb == true)
            {
                ((MainWindow)(System.Windows.Application.Current.MainWindow)).WriteUsernameAndPassword("","");
                CoolMainContent.loginViewModel.bBingDevice = false;
            }
        }
    }
}
