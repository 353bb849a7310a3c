/*
 * Shows a QR code that links to one meeting record, lets the user export that record as a
 * password-protected .asgx archive, and turns a server-side meeting password on or off. InitData
 * must run first: it stores the record that the save and password handlers read, and opening the
 * dialog sends a cancel-password request. Ticking the checkbox creates a four-digit code and sends
 * it to the server. Unticking it, whether by the user or after a failed request, sends a cancel
 * request. Each server reply is parsed as a BaseResponse, and any code other than "200" shows the
 * server's error or a generic failure text.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Model;
using CymeTia.Model.Entity.Response;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Windows;

namespace CymeTia.View.Http
{
    /// <summary>
    /// ReQRCodeShareWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ReQRCodeShareWindow : Window
    {
        MeetRecordInfo meetInfo;
        string qrCodeString = string.Empty;
        public ReQRCodeShareWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The QR text is an authorization URL whose state parameter is the record's meetId, drawn
        /// at 235 by 235 pixels. meetInfo is set before CancelMeetPassword is called because that
        /// request reads meetInfo.meetId.
        /// </summary>
        public void InitData(MeetRecordInfo info)
        {
            meetInfo = info;
            qrCodeString = string.Format("https://open.weixin.qq.com/connect/oauth2/authorize?appid=YOUR_WECHAT_APP_ID&redirect_uri=https%3A%2F%2Fapi.meetings.example%2Fwechat%2Fget_meeting&response_type=code&scope=snsapi_base&state={0}&connect_redirect=1#wechat_redirect", info.meetId);
            qrCode.Source = CommonFunction.BitmapToBitmapImage(QRCodeHelper.NewQRCodeByZxingNet(qrCodeString, 235, 235, ZXing.BarcodeFormat.QR_CODE));
            CancelMeetPassword();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void btn_Saveas_Click(object sender, RoutedEventArgs e)
        {
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();
            saveFileDialog.InitialDirectory = "D:\\";
            saveFileDialog.Filter = "ASGX|*.asgx";
            // Colons in the title become dots, so a title like "9:30 review" is suggested as "9.30
            // review.asgx".
            saveFileDialog.FileName = string.Format("{0}.asgx", meetInfo.title.Replace(':', '.'));
            saveFileDialog.DefaultExt = ".asgx";
            string tempFilePath = Path.GetTempPath() + "elriria\\";
            if (!Directory.Exists(tempFilePath))
            {
                Directory.CreateDirectory(tempFilePath);
            }

            if (saveFileDialog.ShowDialog() == true)
            {
                string title = Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                string realSaveTempPath = tempFilePath + title + ".zip";
                // Only a record not yet uploaded is exported, from its local folderId directory.
                // If the record is uploaded or the folder is missing, choosing a file writes
                // nothing.
                if (!meetInfo.uploadFlag)
                {
                    string temp = meetInfo.folderId;
                    if (Directory.Exists(temp))
                    {
                        // The folder is zipped at level 5 with the shared zip password into a temp
                        // .zip named after the chosen file. It is then copied over the chosen
                        // path, replacing any existing file, and the temp copy is deleted.
                        ZipHelper.ZipDir(temp, realSaveTempPath, 5, CoolMainContent.zipPassword);
                        File.Copy(realSaveTempPath, saveFileDialog.FileName, true);
                        File.Delete(realSaveTempPath);
                    }
                }
            }
        }

        private void cb_isPw_Checked(object sender, RoutedEventArgs e)
        {
            byte[] bytes = new byte[4];
            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(bytes);
            }
            // Four random bytes become an unsigned integer reduced mod 8999 and offset by 1000.
            // For example, 9000 gives 9000 % 8999 = 1, so the code is 1001. Results fall in 1000
            // to 9998.
            int code = 1000 + (int)(BitConverter.ToUInt32(bytes, 0) % 8999);
            tb_password.Text = code.ToString();
            // The code shown in the text box is the one sent to the server. If the server does not
            // accept it, the code is cleared and the box is unchecked again.
            BaseResponse res = (BaseResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().SetMeetingPassword("https://api.meetings.example/device/set_password", CoolMainContent.loginViewModel.userInfoResponse.access_token, meetInfo.meetId, tb_password.Text), typeof(BaseResponse));
            if (res?.code != "200")
            {
                TimerMessageBox.Show(this, res?.error ?? CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
                tb_password.Text = string.Empty;
                // Setting IsChecked to false raises the Unchecked event, so a failed set also
                // sends a cancel-password request.
                cb_isPw.IsChecked = false;
            }
        }

        private void cb_isPw_Unchecked(object sender, RoutedEventArgs e)
        {
            CancelMeetPassword();
        }

        private void CancelMeetPassword()
        {
            BaseResponse res = (BaseResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().CancelMeetingPassword("https://api.meetings.example/device/cancel_password", CoolMainContent.loginViewModel.userInfoResponse.access_token, meetInfo.meetId), typeof(BaseResponse));
            // A null or unparsable reply leaves res null, which falls through to the localized
            // "request failed" text.
            if (res?.code != "200") TimerMessageBox.Show(this, res?.error ?? CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
        }
    }
}
