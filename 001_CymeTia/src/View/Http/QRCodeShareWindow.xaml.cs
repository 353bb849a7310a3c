/*
 * Shows a full-screen QR code that lets phones open the meeting passed to InitData, and lets the
 * operator protect that meeting with a short numeric password or export its folder. InitData must
 * run before the other handlers, because they all read meetInfo, which it sets. Window_Loaded
 * hooks the window procedure and grabs Esc, Backspace, Enter and Space as system-wide hot keys, so
 * any of them closes the window; Window_Closing gives them back. Setting or clearing the password
 * is a blocking HTTP call made on the UI thread from the checkbox events.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Shapes;
using System.Drawing;
using CymeTia.View;
using CymeTia.Common;
using log4net;
using CymeTia.Common.APSla;
using Newtonsoft.Json;
using CymeTia.ViewModel;
using CymeTia.Model;
using CymeTia.Helper;
using CymeTia.Model.Entity.Response;
using Microsoft.Win32;
using NAudio.Wave;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;
using System.Security.Cryptography;

namespace CymeTia.View.Http
{
    /// <summary>
    /// QRCodeShareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class QRCodeShareWindow : Window
    {
        /// <summary>
        /// Windows message number posted to the window's procedure when a registered hot key is
        /// pressed.
        /// </summary>
        private const int WM_HOTKEY = 0x0312;
        /// <summary>
        /// Each hotkey field holds the atom id returned by GlobalAddAtom, which is also the id the
        /// key is registered under and the value WM_HOTKEY carries in wParam.
        /// </summary>
        private int hotkeyEsc;
        private int hotkeyBackSpace;
        private int hotkeyEnter;
        private int hotkeySpace;
        string qrCodeString = string.Empty;
        private MeetRecordInfo meetInfo= null;
        public QRCodeShareWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Places the window, builds the QR image for the meeting and resets the password box. The
        /// scale turns device pixels into WPF units: at 144 DPI the scale is 1.5, so a
        /// 1920-pixel-wide second screen gives Width 1280.
        /// </summary>
        public void InitData(MeetRecordInfo info)
        {
            // With more than one screen the window covers the screen at index 1; otherwise it is
            // maximized on the current one.
            if (System.Windows.Forms.Screen.AllScreens.Length > 1)
            {
                double scale;
                using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromHwnd(new WindowInteropHelper(this).Handle))
                {
                    scale = graphics.DpiX / 96f;
                }
                this.Top = System.Windows.Forms.Screen.AllScreens[1].Bounds.Top / scale;
                this.Left = System.Windows.Forms.Screen.AllScreens[1].Bounds.Left / scale;
                this.Width = System.Windows.Forms.Screen.AllScreens[1].Bounds.Width / scale;
                this.Height = System.Windows.Forms.Screen.AllScreens[1].Bounds.Height / scale;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Maximized;
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            meetInfo = info;
            // The QR payload is an OAuth authorization link whose state parameter carries the
            // meeting id, so the scanned link leads to this meeting.
            qrCodeString = string.Format("https://open.weixin.qq.com/connect/oauth2/authorize?appid=YOUR_WECHAT_APP_ID&redirect_uri=https%3A%2F%2Fapi.meeting.example%2Fwechat%2Fget_meeting&response_type=code&scope=snsapi_base&state={0}&connect_redirect=1#wechat_redirect", info.meetId);
            qrCode.Source = CommonFunction.BitmapToBitmapImage(QRCodeHelper.NewQRCodeByZxingNet(qrCodeString, 235, 235, ZXing.BarcodeFormat.QR_CODE));
            // This raises Unchecked, and so a cancel request, only if the box was checked
            // beforehand.
            cb_isPw.IsChecked = false;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration needs a real window handle, which exists once the window is loaded.
            this.RegisterHotKey();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The window handle is still valid here; the keys registered in Window_Loaded are
            // released and the atoms deleted, so they are free for the next window.
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyBackSpace, hotkeyEnter, hotkeySpace);
        }

        private void RegisterHotKey()
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // The hook must be in place before registering, so WM_HOTKEY messages for these ids
            // reach WndProc.
            HwndSource.FromHwnd(helper.Handle).AddHook(new HwndSourceHook(WndProc));

            hotkeyEsc = WindowsHotKey.GlobalAddAtom("BlackEsc");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_ESCAPE);

            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("BlackBackSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyBackSpace, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_BACK);

            hotkeyEnter = WindowsHotKey.GlobalAddAtom("BlackEnter");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_RETURN);

            hotkeySpace = WindowsHotKey.GlobalAddAtom("BlackSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_SPACE);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WM_HOTKEY:
                    // wParam is the id given at registration, here one of the four atom values.
                    int sid = wParam.ToInt32();
                    if (sid == hotkeyEsc ||
                        sid == hotkeyBackSpace ||
                        sid == hotkeyEnter ||
                        sid == hotkeySpace)
                    {
                        this.Close();
                    }
                    // Left false so the message still passes on to other handlers after the window
                    // closes.
                    handled = false;
                    break;
            }
            return IntPtr.Zero;
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Zips the meeting folder into a temporary file under the chosen name, copies it over any
        /// existing target and then deletes the temporary zip. If meetInfo.folderId is not an
        /// existing directory, nothing is written and no message is shown.
        /// </summary>
        private void btn_Saveas_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            //获取或设置文件对话框显示的初始目录
            saveFileDialog.InitialDirectory = @"D:\";
            saveFileDialog.Filter = "ASGX|*.asgx";
            saveFileDialog.FileName = string.Format("{0}.asgx", meetInfo.title);
            saveFileDialog.DefaultExt = ".asgx";

            string tempPath = System.IO.Path.GetTempPath() + "elriria\\";
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }

            if (saveFileDialog.ShowDialog() == true)
            {
                string fileNameWithoutExt = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                string zipFile = tempPath + fileNameWithoutExt +".zip";
                string meetFolder = meetInfo.folderId;
                if (Directory.Exists(meetFolder))
                {
                    // The archive is written with compression level 5 and protected with the
                    // shared zipPassword.
                    ZipHelper.ZipDir(meetFolder, zipFile, 5, CoolMainContent.zipPassword);
                    File.Copy(zipFile, saveFileDialog.FileName, true);
                    File.Delete(zipFile);
                }
            }
        }

        private void cb_isPw_Checked(object sender, RoutedEventArgs e)
        {
            // Draws the code from a cryptographic random source.
            byte[] randomBytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(randomBytes);
            }
            // The remainder lies in 0–8998, so codes run from 1000 to 9998; a raw value of 9000
            // gives 9000 % 8999 = 1, so the code is 1001.
            int num = 1000 + (int)(BitConverter.ToUInt32(randomBytes, 0) % 8999);
            this.tb_password.Text = num.ToString();
            // When the service answers with a code other than "200", or cannot be reached (empty
            // answer), a message is shown, the code is cleared and the box is unchecked again.
            BaseResponse setResp = JsonConvert.DeserializeObject<BaseResponse>(HttpHelper.GetInstance().SetMeetingPassword("https://api.meeting.example/device/set_password", CoolMainContent.loginViewModel.userInfoResponse.access_token, meetInfo.meetId, tb_password.Text));
            if (setResp?.code != "200")
            {
                MessageBox.Show(setResp?.error ?? CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"), "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                this.tb_password.Text = string.Empty;
                // Unchecking from inside this handler raises cb_isPw_Unchecked, which also sends a
                // cancel request for the meeting.
                cb_isPw.IsChecked = false;
            }
        }

        /// <summary>
        /// Runs on every uncheck, including the rollback above; a failed cancel only shows a
        /// message and leaves the box unchecked.
        /// </summary>
        private void cb_isPw_Unchecked(object sender, RoutedEventArgs e)
        {
            BaseResponse resp = JsonConvert.DeserializeObject<BaseResponse>(HttpHelper.GetInstance().CancelMeetingPassword("https://api.meeting.example/device/cancel_password", CoolMainContent.loginViewModel.userInfoResponse.access_token, meetInfo.meetId));
            if (resp?.code != "200")
            {
                MessageBox.Show(resp?.error ?? CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"), "提示", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }
    }
}
