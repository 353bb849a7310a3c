/*
 * Plays back one stored meeting record in a window: its audio through a MediaElement, its images
 * in a list whose selection drives a large preview, and its transcribed sentences as a list and a
 * live subtitle. Once the media reports a length, a 100 ms DispatcherTimer copies the play
 * position into the slider. From that position it picks the current sentence and the latest image
 * whose time_stamp is not past it, while slider moves made by the user seek the media instead. The
 * record comes from the shared view model at the index passed to the constructor. Upload,
 * transcription and delete write back to that record and save through the record manager.
 */
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Model.Entity.Response;
using CymeTia.TencentCloud.ASR;
using CymeTia.TencentCloud.ASR.Response;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;


namespace CymeTia.View.Http
{
    /// <summary>
    /// PreviewLocalRecordWindows.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewLocalRecordWindow : Window
    {
        /// <summary>
        /// Passed in by the caller and also set as DataContext, so changes made here to its records
        /// and files are seen wherever else that view model is used.
        /// </summary>
        private LocalRecordViewModel vm;

        /// <summary>
        /// Every record read and write in this window goes through this index, so it has to stay in
        /// range of MeetRecordInfoList while the window is open; the delete handler closes the
        /// window right after removing the record.
        /// </summary>
        private int perentIndex;//共享当前父list的下标

        /// <summary>
        /// Non-null only while a transcription is in progress: it is created by the voice-to-text
        /// button, checked before the Entry status starts work, and cleared on Finished.
        /// </summary>
        private TencentASRHelper tencentASRHelper;

        /// <summary>
        /// One timer serves every replay; it is stopped when the window closes.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        /// <summary>
        /// True means the next Play must load the source again from the start; it is false both
        /// while playing and while paused.
        /// </summary>
        public bool isMusicEnd = true;

        // True while the timer moves the slider, so Timeline_ValueChanged does not seek then.
        private bool isTimerUpdate = false;

        /// <summary>
        /// Sentences with start_time and end_time in milliseconds, compared with the slider value.
        /// After loading or after a finished transcription this list and the record's TranlateText
        /// are the same list object, so entries appended here also appear in the record.
        /// </summary>
        private List<ResultInfo> TranclateTextResultList = new List<ResultInfo>();

        /// <summary>
        /// Returned by the first successful upload; every later file of the same upload is sent
        /// with it.
        /// </summary>
        private string meetingid = string.Empty;


        /// <summary>
        /// Builds only the XAML; vm stays null, so the handlers that read it need the other
        /// constructor.
        /// </summary>
        public PreviewLocalRecordWindow()
        {
            this.InitializeComponent();
        }
        public PreviewLocalRecordWindow(LocalRecordViewModel vm, int index)
        {
            this.InitializeComponent();

            this.DataContext = vm;

            this.vm = vm;

            perentIndex = index;

            // The title comes from the first file; with no files the XAML default title stays.
            if (vm.FileInfoList.Count > 0)
            {
                title.Text = vm.FileInfoList[0].title;
            }

            // A null TranlateText means no transcript yet; the field then keeps its empty list and
            // the timer finds no subtitle.
            if (vm.MeetRecordInfoList[perentIndex].TranlateText != null)
            {
                TranclateTextResultList = vm.MeetRecordInfoList[index].TranlateText;

                UpdateToListbox();
            }

            // The playback and slider handlers are attached in code. The timer itself is hooked up
            // only when the media opens.
            mediaElement.MediaOpened += new RoutedEventHandler(MediaElement_MediaOpened);
            mediaElement.MediaEnded += new RoutedEventHandler(MediaElement_MediaEnded);
            timeline.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Timeline_ValueChanged);
            sd_volume.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Volume_ValueChanged);
            this.Closed += new EventHandler(Window_Closed);
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stops ticks from reading the media element and lists after the window has closed.
            dispatcherTimer.Stop();
        }

        private void Volume_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // MediaElement.Volume takes a value from 0 to 1, so the slider value is passed through
            // unchanged.
            mediaElement.Volume = sd_volume.Value;
        }

        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            // Media without a known length skips this block, so the slider gets no maximum and the
            // timer never starts.
            if (mediaElement.NaturalDuration.HasTimeSpan)
            {
                // The slider works in milliseconds; a two-minute recording gives a Maximum of
                // 120000, the same unit as sentence times and image time stamps.
                timeline.Maximum = mediaElement.NaturalDuration.TimeSpan.TotalMilliseconds;
                // Removed first, since the media is opened again on each replay.
                dispatcherTimer.Tick -= new EventHandler(DispatcherTimer_Tick);
                dispatcherTimer.Tick += new EventHandler(DispatcherTimer_Tick);
                // At 100 ms the subtitle and image lag the audio by at most about a tenth of a
                // second.
                dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                dispatcherTimer.Start();
            }
        }

        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Stop rewinds to the start; with isMusicEnd set, the next Play reloads the source.
            mediaElement.Stop();
            ChangeBtnVisibility(true);
            isMusicEnd = true;
            tb_subtitle.Text = "";
        }

        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Setting the slider here also raises Timeline_ValueChanged; the flag keeps it from
            // seeking the media to the value just read.
            isTimerUpdate = true;
            // While playing, this value ends up in Timeline_ValueChanged, which returns at once
            // because of the flag.
            timeline.Value = mediaElement.Position.TotalMilliseconds;
            isTimerUpdate = false;

            TimeSpan time = mediaElement.Position;

            // A position of 3725 seconds shows as 01:02:05.
            duration.Content = time.ToString(@"hh\:mm\:ss");

            //语音转文字的字幕处理
            for (int i = 0; i < TranclateTextResultList.Count; i++)
            {
                // Both bounds are inclusive and the loop does not break, so where two sentences
                // touch, the later one wins: with 0–2000 and 2000–4500, position 2000 selects the
                // second. If none match, the previous subtitle and selection stay.
                if (TranclateTextResultList[i].start_time <= timeline.Value && TranclateTextResultList[i].end_time >= timeline.Value)
                {
                    tb_subtitle.Text = TranclateTextResultList[i].voice_text_str;
                    //自动定位到选中文本的SelectIndex
                    ShowText_listbox.SelectedIndex = i;
                }
            }

            //图片跟随录音：定位到拍摄时间不晚于播放位置的最后一张
            for (int i = vm.FileInfoList.Count - 1; i >= 0; i--)
            {
                // Stamps 0, 5000 and 9000 at position 7000 select index 1. When every stamp is
                // past the position, the selection is left as it was; a changed SelectedIndex
                // reloads the preview through ListBox_SelectionChanged.
                if (vm.FileInfoList[i].time_stamp <= timeline.Value)
                {
                    imageListbox.SelectedIndex = i;
                    break;
                }
            }
        }

        private void Timeline_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (isTimerUpdate)
                return;
            // The cast truncates, so 1234.7 seeks to 1234 ms.
            int ms = (int)timeline.Value;
            TimeSpan time = new TimeSpan(0, 0, 0, 0, ms);
            // Assigning Position seeks the media, paused or playing.
            mediaElement.Position = time;
        }

        //播放按钮
        public void ChangeBtnVisibility(bool isShowPlay)
        {
            //为true代表显示播放按钮
            if (isShowPlay)
            {
                // Exactly one of play and pause is visible at any time.
                btn_paly.Visibility = Visibility.Visible;
                btn_pause.Visibility = Visibility.Collapsed;
            }
            //改为暂停播放
            else
            {
                btn_paly.Visibility = Visibility.Collapsed;
                btn_pause.Visibility = Visibility.Visible;
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // isMusicEnd is also false while paused, so a paused player is stopped too before
            // closing.
            if (!isMusicEnd)
            {
                mediaElement.Stop();
            }
            this.Close();
        }

        private void grid_fileList_MouseEnter(object sender, MouseEventArgs e)
        {
            // The scroll arrows show only while the pointer is over the image strip.
            btn_left.Visibility = Visibility.Visible;
            btn_right.Visibility = Visibility.Visible;
        }

        private void grid_fileList_MouseLeave(object sender, MouseEventArgs e)
        {
            btn_left.Visibility = Visibility.Collapsed;
            btn_right.Visibility = Visibility.Collapsed;
        }

        #region 图片浏览

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when the selection is cleared, which would otherwise index
            // FileInfoList out of range.
            if (imageListbox.SelectedIndex < 0)
                return;
            // The list box index is used straight as a FileInfoList index, so both must hold the
            // files in the same order.
            string path = vm.FileInfoList[imageListbox.SelectedIndex].filePath;

            BitmapImage image = new BitmapImage();

            if (File.Exists(path))
            {
                image.BeginInit();
                // The bytes are read up front and OnLoad decodes them during EndInit, so the
                // stream can be disposed after the using block and the image file is not held
                // open.
                image.CacheOption = BitmapCacheOption.OnLoad;
                byte[] data = File.ReadAllBytes(path);
                using (Stream ms = new MemoryStream(data))
                {
                    image.StreamSource = ms;
                    image.EndInit();
                    // A frozen bitmap is read-only and can be used from any thread.
                    image.Freeze();
                }
            }
            else
            {
                // When the file is missing, the preview is cleared rather than given an
                // uninitialised BitmapImage.
                image = null;
            }
            imagePreview.Source = image;
        }

        /// <summary>
        /// Depth-first search: each child is tested, then its own subtree, before the next sibling.
        /// The first descendant of type T is returned, or null if there is none; parent itself is
        /// never tested.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        private void btn_left_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = GetVisualChild<ScrollViewer>(imageListbox);//转换为可获取焦点的scrollviewer

            // Each click moves 200 units; ScrollViewer clamps offsets below zero or past the end.
            double des = scrollViewer.HorizontalOffset - 200;

            scrollViewer.ScrollToHorizontalOffset(des);
        }

        private void btn_right_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = GetVisualChild<ScrollViewer>(imageListbox);//转换为可获取焦点的scrollviewer

            double des = scrollViewer.HorizontalOffset + 200;

            scrollViewer.ScrollToHorizontalOffset(des);
        }

        #endregion

        #region 分享上传

        /// <summary>
        /// A record already uploaded only opens the share dialog. Otherwise every file in the
        /// record's folder is uploaded on a worker task, the first creating the meeting and the
        /// rest attached to its id, and the outcome is then shown on the UI thread.
        /// </summary>
        private void btn_updateShare_Click(object sender, RoutedEventArgs e)
        {
            //如果已上传就直接显示分享

            if (vm.MeetRecordInfoList[perentIndex].uploadFlag == true)
            {
                ReQRCodeShareWindow ReQRcode = new ReQRCodeShareWindow();
                ReQRcode.Owner = this;
                ReQRcode.InitData(vm.MeetRecordInfoList[perentIndex]);
                ReQRcode.ShowDialog();
            }
            else
            {
                // The uploads block, so they run off the UI thread; WPF controls may only be
                // touched from their owning thread, hence every UI change below goes through a
                // Dispatcher.
                Task.Factory.StartNew(() =>
                {
                    // BeginInvoke queues the change and returns at once, so the worker never waits
                    // for the UI here.
                    progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        progressBar.Value = 0;
                    }));

                    progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        progressBarBorder.Visibility = Visibility.Visible;
                    }));

                    // folderId is used as a directory path; GetFiles does not promise any
                    // particular order, so the first file is whichever it returns first.
                    DirectoryInfo directoryInfo = new DirectoryInfo(vm.MeetRecordInfoList[perentIndex].folderId);

                    // Marks that the first file has been attempted; only that one goes through
                    // UploadFirstImage and carries the record title.
                    bool flag = false;

                    FileInfo[] files = directoryInfo.GetFiles();

                    // Integer division, so the steps can sum to less than 100. For example, 3
                    // files give 33 each, which is 99 in total. An empty folder uploads nothing.
                    int proceessStep = files.Length > 0 ? 100 / (files.Length) : 100;//进度条步数

                    foreach (var file in files)
                    {
                        //首次上传图片
                        if (flag == false)
                        {
                            flag = true;
                            ImageInfoResponse FirstImageResponse = (ImageInfoResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().UploadFirstImage("https://api.laser-device.example/device/upload_image", CoolMainContent.loginViewModel.userInfoResponse.access_token, file.FullName, CoolMainContent.loginViewModel.DeviceSn, vm.MeetRecordInfoList[perentIndex].title), typeof(ImageInfoResponse));

                            // The response code is compared as the string "200".
                            if (FirstImageResponse.code == "200")
                            {
                                // The meeting id and uploadFlag are set only after the first file
                                // succeeds; failures of later files do not undo them.
                                this.meetingid = FirstImageResponse.data.meeting_id;//存储meeting_id
                                vm.MeetRecordInfoList[perentIndex].meetId = meetingid;
                                vm.MeetRecordInfoList[perentIndex].uploadFlag = true;

                                progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    progressBar.Value += proceessStep;
                                }));
                            }
                            else
                            {
                                // No meeting was created, so the other files have no id to attach to.
                                break;
                            }
                        }
                        //非首次上传图片
                        else
                        {
                            // A later file that fails only skips its progress step; the loop goes
                            // on with the next file.
                            ImageInfoResponse imageResponse = (ImageInfoResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().UploadMeettingImage("https://api.laser-device.example/device/upload_image", CoolMainContent.loginViewModel.userInfoResponse.access_token, file.FullName, CoolMainContent.loginViewModel.DeviceSn, meetingid), typeof(ImageInfoResponse));

                            if (imageResponse.code == "200")
                            {
                                progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                                {
                                    progressBar.Value += proceessStep;
                                }));
                            }
                        }
                    }

                    progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        // Forced to 100 however many uploads succeeded, which also covers the
                        // rounding remainder of the step.
                        progressBar.Value = 100;
                    }));

                    progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                    {
                        progressBarBorder.Visibility = Visibility.Collapsed;
                    }));
                    // Invoke waits for the UI thread, so the worker task stays blocked until the
                    // share dialog or message closes.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        // uploadFlag here decides the outcome only by whether the first file
                        // succeeded.
                        if (vm.MeetRecordInfoList[perentIndex].uploadFlag == true)
                        {
                            //更新数据库
                            CymeTia.ViewModel.MeetRecordManagement.GetInstance().SaveToDB();

                            // The share dialog is modal and owned by this window, so it stays in
                            // front of it.
                            ReQRCodeShareWindow ReQRcode = new ReQRCodeShareWindow();
                            ReQRcode.Owner = this;
                            ReQRcode.InitData(vm.MeetRecordInfoList[perentIndex]);
                            ReQRcode.ShowDialog();
                        }
                        else
                        {
                            // The message text is looked up by key in the current language
                            // definitions.
                            TimerMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RecordNoUpload"));
                        }
                    }));

                });
            }
        }
        #endregion

        #region 删除按钮

        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            // Declining the confirmation leaves the record untouched.
            if (MyMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_ConfirmDelete")) == false)
            {
                return;
            }
            //删除当前选择的会议
            CymeTia.ViewModel.MeetRecordManagement.GetInstance().DeleteMeetRecord(vm.MeetRecordInfoList[perentIndex]);
            // 将删除的操作保存到数据库中
            CymeTia.ViewModel.MeetRecordManagement.GetInstance().SaveToDB();
            // The record list is reloaded from the saved database and the new-record count
            // refreshed; the window then closes because perentIndex may now point at a different
            // record.
            vm.ReadRecordDB();
            CoolMainContent.loginViewModel.UpdateNewRecordNum();
            this.Close();

        }
        #endregion

        #region 全选删除相关

        private void cb_selectAll_Checked(object sender, RoutedEventArgs e)
        {
            // Sets the flag on every file; the check boxes in the view follow only if FileInfo
            // raises change notifications.
            for (int i = 0; i < vm.FileInfoList.Count; i++)
            {
                vm.FileInfoList[i].bSelected = true;
            }
        }

        private void cb_selectAll_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < vm.FileInfoList.Count; i++)
            {
                vm.FileInfoList[i].bSelected = false;
            }
        }
        #endregion

        #region  最大化，最小化，最大，最小，关闭按钮

        /// <summary>
        /// 最大化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            //0,0会挡住任务栏
            this.Left = -10;
            this.Top = -10;
            // WorkArea excludes the taskbar. With a 1920x1040 work area the window becomes
            // 1940x1060 at (-10,-10), pushing a 10-unit border past each edge.
            this.Width = SystemParameters.WorkArea.Width + 20;
            this.Height = SystemParameters.WorkArea.Height + 20;
            BtnNor.Visibility = Visibility.Visible;
            BtnMax.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 还原窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNor_Click(object sender, RoutedEventArgs e)
        {
            // Restores a 1064x700 window centred in the work area: with 1920x1040, Left is 428 and
            // Top is 170.
            this.Left = (SystemParameters.WorkArea.Width - 1064) / 2;
            this.Top = (SystemParameters.WorkArea.Height - 700) / 2;
            this.Width = 1064;
            this.Height = 700;
            BtnNor.Visibility = Visibility.Collapsed;
            BtnMax.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 最小化窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            // Only the state changes; size and position are kept for restoring.
            this.WindowState = WindowState.Minimized;
        }

        #endregion



        #region 鼠标移入，移出图片显示容器，显示，隐藏放大，缩小按钮，显示，隐藏显示文本

        private void grid_showImage_MouseMove(object sender, MouseEventArgs e)
        {
            // The zoom and show/hide buttons appear only while the pointer moves over the preview.
            sp_MaxOrMin.Visibility = Visibility.Visible;
            sp_showOrHide.Visibility = Visibility.Visible;
        }

        private void grid_showImage_MouseLeave(object sender, MouseEventArgs e)
        {
            sp_MaxOrMin.Visibility = Visibility.Collapsed;
            sp_showOrHide.Visibility = Visibility.Collapsed;
        }

        //放大预览会议界面
        private void btn_maxImage_Click(object sender, RoutedEventArgs e)
        {
            this.Left = -10;
            this.Top = -10;
            // Uses the full primary screen size, not WorkArea, so this view also covers the
            // taskbar.
            this.Width = SystemParameters.PrimaryScreenWidth + 20;
            this.Height = SystemParameters.PrimaryScreenHeight + 20;

            // Collapses the top row to give the preview the height.
            row1.Height = new GridLength(0);

            btn_maxImage.Visibility = Visibility.Collapsed;
            btn_minImage.Visibility = Visibility.Visible;
        }

        private void btn_minImage_Click(object sender, RoutedEventArgs e)
        {
            this.Left = (SystemParameters.PrimaryScreenWidth - 1064) / 2;
            // Centred on the primary screen and 20 units higher: on 1920x1080, Left is 428 and Top
            // is 170.
            this.Top = (SystemParameters.PrimaryScreenHeight - 700) / 2 - 20;
            this.Width = 1064;
            this.Height = 700;

            // 115 restores the top row collapsed by the enlarge button.
            row1.Height = new GridLength(115);

            btn_maxImage.Visibility = Visibility.Visible;
            btn_minImage.Visibility = Visibility.Collapsed;
        }

        //隐藏会议记录
        private void btn_hideList_Click(object sender, RoutedEventArgs e)
        {
            // Collapses the transcript row; btn_showList restores it to 150.
            row3.Height = new GridLength(0);

            btn_showList.Visibility = Visibility.Visible;
            btn_hideList.Visibility = Visibility.Collapsed;
        }

        // 显示会议记录
        private void btn_showList_Click(object sender, RoutedEventArgs e)
        {
            row3.Height = new GridLength(150);

            btn_showList.Visibility = Visibility.Collapsed;
            btn_hideList.Visibility = Visibility.Visible;
        }

        #endregion

        #region 预览全局语音

        private void btn_paly_Click(object sender, RoutedEventArgs e)
        {
            // On a fresh start the source is set again, which raises MediaOpened and starts the
            // timer; UriKind.Absolute makes a relative voice file path throw. Otherwise playback
            // resumes from the paused position.
            if (isMusicEnd)
            {
                tb_subtitle.Text = "";
                mediaElement.Source = new Uri(vm.SelectIteVoiceFilePath, UriKind.Absolute);
                // The slider volume is applied again for the newly loaded source.
                mediaElement.Volume = sd_volume.Value;
                mediaElement.Play();
            }
            else
            {
                mediaElement.Play();
            }


            ChangeBtnVisibility(false);
            isMusicEnd = false;
        }
        private void btn_pause_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Pause();
            ChangeBtnVisibility(true);
            // Left false so the next Play resumes instead of reloading from the start.
            isMusicEnd = false;
        }
        #endregion

        #region 语音转文字

        private void btn_voiceToText_Click(object sender, RoutedEventArgs e)
        {
            // A record already transcribed is not sent again; the helper is given the result and
            // status callbacks below.
            if (vm.MeetRecordInfoList[perentIndex].IsTranlateText == false)
            {
                tencentASRHelper = new TencentASRHelper(TranlateTextResult, TranlateTextStatus);
                // Checks the show-text box so the transcript is shown.
                cb_showText.IsChecked = true;
            }
            else
            {
                TimerMessageBox.Show(this, "此语音已转写,无需再次转写.");
            }

        }

        public void TranlateTextStatus(eTranlateTextStatus status)
        {
            // Work starts only when the helper reports Entry; any status other than Entry and
            // Finished is ignored.
            if (status == eTranlateTextStatus.Entry)
            {
                if (tencentASRHelper != null)
                {
                    tencentASRHelper.TranslateText(vm.SelectIteVoiceFilePath);
                }
            }
            else if (status == eTranlateTextStatus.Finished)
            {
                tencentASRHelper = null;
                // The record takes the same list object, so the save below stores every sentence
                // received.
                vm.MeetRecordInfoList[perentIndex].IsTranlateText = true;
                vm.MeetRecordInfoList[perentIndex].TranlateText = TranclateTextResultList;
                CymeTia.ViewModel.MeetRecordManagement.GetInstance().SaveToDB();
            }
        }

        public void TranlateTextResult(string result)
        {
            // Each callback carries one JSON message; a message that yields no response or no
            // result is ignored.
            BaseReponse translateText = (BaseReponse)JsonConvert.DeserializeObject(result, typeof(BaseReponse));
            if (translateText != null)
            {
                if (translateText.result != null)
                {
                    // The list and list box change only on the UI thread, the same thread the
                    // timer reads them from.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        //显示一句话转写结果
                        if (translateText.result.slice_type == 2)
                        {
                            // Only slice_type 2 is kept. List and list box are appended together,
                            // so index i means the same sentence in both, which the timer's
                            // SelectedIndex relies on.
                            TranclateTextResultList.Add(translateText.result);
                            ShowText_listbox.Items.Add(translateText.result.voice_text_str);


                        }
                    }));
                }
            }
        }

        private void UpdateToListbox()
        {
            // Rebuilt from scratch so list box index i matches list index i.
            ShowText_listbox.Items.Clear();
            if (TranclateTextResultList.Count > 0)
            {
                for (int i = 0; i < TranclateTextResultList.Count; i++)
                {
                    ShowText_listbox.Items.Add(TranclateTextResultList[i].voice_text_str);
                }
            }
        }


        #endregion

        #region 导出语音和文字
        private void btn_exportVoice_Click(object sender, RoutedEventArgs e)
        {
            // Without a voice file there is nothing to copy.
            if (vm.bSelectItemIWithVoice == false)
            {
                TimerMessageBox.Show(this, "此记录没有语音.");
                return;
            }
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "(*.wav)|*.wav";
            // The default name is the current time as twelve digits, yyyyMMddHHmm.
            saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMddHHmm") + ".wav";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The third argument lets the copy replace a file already at the chosen path.
                File.Copy(vm.SelectIteVoiceFilePath, saveFileDialog.FileName, true);
            }
        }

        private void btn_exportText_Click(object sender, RoutedEventArgs e)
        {
            // The check uses the record's flag; the sentences written are the ones held in this
            // window.
            if (vm.MeetRecordInfoList[perentIndex].IsTranlateText == false)
            {
                TimerMessageBox.Show(this, "您还未将语音转写为文本.");
                return;
            }
            System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "(*.txt)|*.txt";
            saveFileDialog.FileName = DateTime.Now.ToString("yyyyMMddHHmm") + ".txt";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                StringBuilder stringBuilder = new StringBuilder();

                for (int i = 0; i < TranclateTextResultList.Count; i++)
                {
                    // Each sentence is written on its own line, ended by "\n".
                    stringBuilder.Append(TranclateTextResultList[i].voice_text_str + "\n");
                }

                // With append set to true, an existing file keeps its contents and the text is
                // added at its end.
                StreamWriter sw = new StreamWriter(saveFileDialog.FileName, true);
                sw.Write(stringBuilder.ToString());
                // Close flushes the text to disk.
                sw.Close();

            }

        }
        #endregion
    }
}
