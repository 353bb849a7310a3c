/*
 * Records a meeting into a folder named by its start time under the logged-in user's record path.
 * Start takes the first screenshot, shows an animation and, if an input device exists, streams 16
 * kHz mono 16-bit audio into voice\voice.wav. PageTurn adds a screenshot after a short delay. Stop
 * finishes the audio, adds a MeetRecordInfo to the record store and, when one-key share is on,
 * uploads the screenshots on a worker thread and then shows a QR code window. The non-null folder
 * field is the only recording flag, so calls made in the wrong state do nothing.
 */
using CymeTia.Common.APSla;
using CymeTia.Model;
using CymeTia.Model.Entity.Response;
using CymeTia.View;
using CymeTia.View.Http;
using CymeTia.ViewModel;
using NAudio.Wave;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace CymeTia.Helper
{
    /// <summary>
    /// 会议记录：开始时录音（16k 单声道 16 位 PCM，语音转写要的格式）并截屏，翻页时截屏
    /// （文件名为截屏时刻的毫秒数），结束时存入本地记录；开启一键分享时上传并显示分享二维码
    /// </summary>
    public class MeetRecorder
    {
        private string folder;
        private DateTime startTime;
        private WaveInEvent waveIn;

        /// <summary>
        /// Recording state comes only from folder, and Stop clears it; that is what lets a later
        /// Start run again.
        /// </summary>
        public bool IsRecording { get { return folder != null; } }

        #region 开始
        public void Start()
        {
            // 记录存在登录用户的目录下
            if (IsRecording || !CoolMainContent.bLogin)
                return;
            startTime = DateTime.Now;
            folder = Path.Combine(CoolMainContent.ElririaLoginUserRecordPath, startTime.ToString("yyyyMMddHHmmss"));
            // 语音放在子目录，图片列表（GetFiles）只列截屏
            Directory.CreateDirectory(Path.Combine(folder, "voice"));
            // 先截第一页，动画窗口不进截屏
            Capture(folder);
            Application.Current.Dispatcher.BeginInvoke(new Action(() => new StartMeetAnimation().Show()));
            // With no capture device, waveIn stays null, and Stop then saves the record with
            // IsVoiceFile false.
            if (WaveInEvent.DeviceCount > 0)
            {
                waveIn = new WaveInEvent { WaveFormat = new WaveFormat(16000, 16, 1) };
                WaveFileWriter w = new WaveFileWriter(Path.Combine(folder, "voice", "voice.wav"), waveIn.WaveFormat);
                // The lambdas capture this writer and this device instance, so disposing them in
                // RecordingStopped still works after Stop has nulled the waveIn field.
                WaveInEvent wi = waveIn;
                waveIn.DataAvailable += (s, e) => w.Write(e.Buffer, 0, e.BytesRecorded);
                // Disposing the writer finalizes the WAV header, and the device is released only
                // once recording has actually stopped.
                waveIn.RecordingStopped += (s, e) => { w.Dispose(); wi.Dispose(); };
                waveIn.StartRecording();
            }
        }
        #endregion

        #region 翻页截屏
        public void PageTurn()
        {
            if (!IsRecording)
                return;
            // 等翻页后的画面显示出来再截
            string dir = folder;
            // dir is copied before the delay so the shot goes to this session's folder even if
            // Stop runs first; the continuation runs on a thread-pool thread.
            Task.Delay(500).ContinueWith(t => Capture(dir));
        }

        private static void Capture(string dir)
        {
            using (Bitmap bitmap = SettingManager.GetInstance().CaptureScreen())
            {
                // CaptureScreen may return null, and then no file is written; millisecond names
                // keep the shots taken during a session apart from one another.
                if (bitmap != null)
                    bitmap.Save(Path.Combine(dir, DateTimeOffset.Now.ToUnixTimeMilliseconds() + ".jpg"), ImageFormat.Jpeg);
            }
        }
        #endregion

        #region 结束
        public void Stop()
        {
            if (!IsRecording)
                return;
            MeetRecordInfo info = new MeetRecordInfo();
            info.title = startTime.ToString("yyyy-MM-dd HH:mm");
            info.folderId = folder;
            info.createTime = startTime.ToString("yyyy-MM-dd HH:mm:ss");
            // Truncated to whole seconds: a session of 95.8 s stores 95.
            info.recordLength = (int)(DateTime.Now - startTime).TotalSeconds;
            info.devId = CoolMainContent.loginViewModel.DeviceSn;
            info.IsVoiceFile = waveIn != null;
            if (info.IsVoiceFile)
            {
                info.VoiceFilePath = Path.Combine(folder, "voice", "voice.wav");
                // StopRecording only ends capture; the RecordingStopped handler then disposes the
                // writer and the device.
                waveIn.StopRecording();
            }
            waveIn = null;
            folder = null;

            // 先读当前用户的记录库，再加入
            MeetRecordManagement.GetInstance().ReadDB();
            MeetRecordManagement.GetInstance().AddMeetRecord(info);
            CoolMainContent.loginViewModel.UpdateNewRecordNum();

            // Share runs off the UI thread because it uploads the files one after another before
            // any UI appears.
            if (RegistryHelper.GetValue("bOneKeyShare") == "True")
                Task.Factory.StartNew(() => Share(info));
        }

        /// <summary>
        /// 上传记录（第一张图片建会议，其余加入该会议），成功后显示分享二维码
        /// </summary>
        private static void Share(MeetRecordInfo info)
        {
            string url = "https://api.meetingcloud.example/device/upload_image";
            string token = CoolMainContent.loginViewModel.userInfoResponse.access_token;
            // Only files directly inside the folder are listed, so the screenshots are uploaded
            // and voice\voice.wav in its subfolder is not.
            foreach (FileInfo fi in new DirectoryInfo(info.folderId).GetFiles())
            {
                // The first file creates the meeting and supplies meeting_id, and every later file
                // is attached to that id. A null response or a code other than "200" ends the
                // upload without setting uploadFlag or showing the QR window.
                if (string.IsNullOrEmpty(info.meetId))
                {
                    ImageInfoResponse resp = JsonConvert.DeserializeObject<ImageInfoResponse>(HttpHelper.GetInstance().UploadFirstImage(url, token, fi.FullName, info.devId, info.title));
                    if (resp == null || resp.code != "200")
                        return;
                    info.meetId = resp.data.meeting_id;
                }
                else
                {
                    HttpHelper.GetInstance().UploadMeettingImage(url, token, fi.FullName, info.devId, info.meetId);
                }
            }
            // Invoke moves to the UI thread, which window creation needs; uploadFlag is set there
            // before SaveToDB writes the record store.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                info.uploadFlag = true;
                MeetRecordManagement.GetInstance().SaveToDB();
                QRCodeShareWindow window = new QRCodeShareWindow();
                window.InitData(info);
                window.Show();
            }));
        }
        #endregion
    }
}
