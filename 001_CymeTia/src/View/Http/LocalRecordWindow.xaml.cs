/*
 * Lists the locally stored meeting records held by the view model and handles the actions on them:
 * renaming a record, uploading one or all selected records to the server, deleting records,
 * exporting selected records as password-protected archives, and opening a preview. Uploads and
 * export run on background tasks. Those tasks update the progress bar only through dispatcher
 * calls, because the bar belongs to the UI thread. Every change to a record is saved through the
 * MeetRecordManagement singleton's SaveToDB. After a deletion, vm.ReadRecordDB reloads the list so
 * it matches the store again.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Model;
using CymeTia.Model.Entity.Request;
using CymeTia.Model.Entity.Response;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using ICSharpCode.SharpZipLib.Zip;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Threading;
using WinForms = System.Windows.Forms;

namespace CymeTia.View.Http
{
    /// <summary>
    /// LocalRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LocalRecordWindow : Window
    {
        #region 成员
        /// <summary>
        /// vm is the DataContext, and its MeetRecordInfoList is bound to Page_HaveRecord. Several
        /// handlers use the same index in both, so list position i must match item i in the
        /// ListBox.
        /// </summary>
        LocalRecordViewModel vm = new LocalRecordViewModel();
        /// <summary>
        /// Holds at most one open preview window. A new selection closes the previous preview
        /// before opening the next.
        /// </summary>
        PreviewLocalRecordWindow Localpreview;
        /// <summary>
        /// Created on the first click of the server-record button and reused on later clicks.
        /// </summary>
        ServerRecordWindow serverRecordWindow;

        #endregion

        #region 构造
        public LocalRecordWindow()
        {
            InitializeComponent();
            DataContext = vm;
        }

        /// <summary>
        /// Reloads the record list from the store and clears the select-all flag, so each showing
        /// starts with nothing selected.
        /// </summary>
        public void InitData()
        {
            vm.ReadRecordDB();
            vm.bAllSelect = false;
            
        }

        #endregion

        #region 触发事件
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// Hides rather than closes, so the same window instance and its fields stay usable when it
        /// is shown again. The new-record count is refreshed first.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            CoolMainContent.loginViewModel.UpdateNewRecordNum();
            Hide();
        }

        /// <summary>
        /// Finds the clicked record by folderId and puts it in edit mode. modifyText is seeded with
        /// the current title. The templated TextBox is found through the ListBoxItem at the same
        /// index and focused with the caret at the end of the text.
        /// </summary>
        private void btn_ModifyTitle_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            MeetRecordInfo meetrecord = (MeetRecordInfo)btn.DataContext;

            for (int i = 0; i < vm.MeetRecordInfoList.Count; i++)
            {
                if (meetrecord.folderId == vm.MeetRecordInfoList[i].folderId)
                {
                    vm.MeetRecordInfoList[i].bModifyText = true;
                    vm.MeetRecordInfoList[i].modifyText = vm.MeetRecordInfoList[i].title;
                    ListBoxItem item = (ListBoxItem)Page_HaveRecord.ItemContainerGenerator.ContainerFromItem(Page_HaveRecord.Items[i]);
                    var tb_modifyText = item.Template.FindName("tb_modifyText", item) as TextBox;
                    tb_modifyText.SelectionStart = tb_modifyText.Text.Length;
                    tb_modifyText.Focus();
                }
            }
        }

        /// <summary>
        /// Commits the edit when the TextBox loses focus: the title takes modifyText and the store
        /// is saved. A record that is already uploaded also has its new name sent to the server,
        /// keyed by its meetId.
        /// </summary>
        private void tb_modifyText_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tb = (TextBox)sender;

            MeetRecordInfo meetrecord = (MeetRecordInfo)tb.DataContext;

            for (int i = 0; i < vm.MeetRecordInfoList.Count; i++)
            {
                if (meetrecord.folderId == vm.MeetRecordInfoList[i].folderId)
                {
                    vm.MeetRecordInfoList[i].bModifyText = false;
                    vm.MeetRecordInfoList[i].title = vm.MeetRecordInfoList[i].modifyText;
                    if (vm.MeetRecordInfoList[i].uploadFlag)
                    {
                        vm.RenameRecord(meetrecord.meetId, vm.MeetRecordInfoList[i].modifyText);
                    }
                    MeetRecordManagement.GetInstance().SaveToDB();
                }
            }
        }


        /// <summary>
        /// An already-uploaded record only reopens the share window for its existing meeting.
        /// Otherwise the record is uploaded on a worker thread, and the share window is shown
        /// afterwards if the upload succeeded.
        /// </summary>
        private void btn_Upload_Click(object sender, RoutedEventArgs e)
        {
            Button btn = (Button)sender;

            MeetRecordInfo meetrecord = (MeetRecordInfo)btn.DataContext;

            if (meetrecord.uploadFlag)
            {
                ReQRCodeShareWindow reQRCodeShareWindow = new ReQRCodeShareWindow();
                reQRCodeShareWindow.Owner = this;

                reQRCodeShareWindow.InitData(meetrecord);

                reQRCodeShareWindow.ShowDialog();
                return;
            }

            Task.Factory.StartNew(() =>
            {
                for (int i = 0; i < vm.MeetRecordInfoList.Count; i++)
                {
                    if (meetrecord.folderId == vm.MeetRecordInfoList[i].folderId)
                    {
                        // The UI thread may rebuild the list during the upload, so the record is
                        // taken once here and not looked up by index again.
                        MeetRecordInfo record = vm.MeetRecordInfoList[i];

                        progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                        {
                            progressBar.Value = 0;
                        }));

                        progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                        {
                            progressBarBorder.Visibility = Visibility.Visible;
                        }));

                        // Blocks this worker until every file in the record folder has been sent.
                        // A non-empty meetId is the only sign of success.
                        string meetId = uploadRecord(record.folderId, record.title);

                        if (!string.IsNullOrEmpty(meetId))
                        {
                            record.uploadFlag = true;
                            record.meetId = meetId;
                        }

                        progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                        {
                            progressBar.Value = 100;
                        }));

                        progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                        {
                            progressBarBorder.Visibility = Visibility.Hidden;
                        }));

                        // ShowDialog holds the worker until the share window closes.
                        // The store is saved only after a successful upload.
                        Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            if (record.uploadFlag)
                            {
                                MeetRecordManagement.GetInstance().SaveToDB();

                                ReQRCodeShareWindow reQRCodeShareWindow = new ReQRCodeShareWindow();
                                reQRCodeShareWindow.Owner = this;

                                reQRCodeShareWindow.InitData(record);

                                reQRCodeShareWindow.ShowDialog();
                            }
                            else
                            {
                                TimerMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RecordNoUpload"));
                            }
                        }), null);




                    }
                }
            });

        }

        /// <summary>
        /// Uploads every file in the record folder. The first file creates the meeting and yields
        /// its meeting_id, and each later file is attached to that id. progressStep is this
        /// record's share of the bar, split evenly over the files. Runs on the calling worker
        /// thread and adds progress through the dispatcher.
        /// </summary>
        private string uploadRecord(string folderId, string name, int progressStep = 100)
        {
            string meetId = string.Empty;

            DirectoryInfo folder = new DirectoryInfo(folderId);

            bool firstFlag = false;

            // The first entry GetFiles returns is the one that creates the meeting, with name as
            // its title.
            FileInfo[] files = folder.GetFiles();

            // Integer division: 100 spread over 7 files is 14 per file, so the bar reaches 98. The
            // caller's final set to 100 fills the remainder. An empty folder uploads nothing and
            // returns an empty meetId.
            int step = files.Count() > 0 ? progressStep / files.Count() : progressStep;

            foreach (FileInfo fi in files)
            {
                if (!firstFlag)
                {
                    firstFlag = true;

                    // The JSON reply is deserialized into ImageInfoResponse. A code of "200" means
                    // success, and data.meeting_id is the id that the remaining files are attached
                    // to.
                    ImageInfoResponse imageResult = (ImageInfoResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().UploadFirstImage("https://api.meetingcloud.example/device/upload_image", CoolMainContent.loginViewModel.userInfoResponse.access_token, fi.FullName, CoolMainContent.loginViewModel.DeviceSn, name), typeof(ImageInfoResponse));


                    if (imageResult.code == "200")
                    {
                        meetId = imageResult.data.meeting_id;
                        progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate{
                            progressBar.Value += step;
                        }));
                    }
                    else
                    {
                        // No meeting was created, so the other files have no id to attach to.
                        break;
                    }
                }
                else
                {
                    // A failed later file does not stop the loop. Its step is simply not added, so
                    // the bar ends short until the caller sets it to 100.
                    ImageInfoResponse imageResult = (ImageInfoResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().UploadMeettingImage("https://api.meetingcloud.example/device/upload_image", CoolMainContent.loginViewModel.userInfoResponse.access_token, fi.FullName, CoolMainContent.loginViewModel.DeviceSn, meetId), typeof(ImageInfoResponse));


                    if (imageResult.code == "200")
                    {
                        progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate{
                            progressBar.Value += step;
                        }));
                    }
                }
            }

            return meetId;
        }

        /// <summary>
        /// After confirmation, removes the record from the store and saves it. The list is then
        /// reloaded so its indexes match the ListBox again, and the new-record count is refreshed.
        /// </summary>
        private void btn_deleteRecord_Click(object sender, RoutedEventArgs e)
        {
            if (MyMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_ConfirmDelete")) == false)
            {
                return;
            }

            Button btn = (Button)sender;

            MeetRecordInfo meetrecord = (MeetRecordInfo)btn.DataContext;

            MeetRecordManagement.GetInstance().DeleteMeetRecord(meetrecord);

            MeetRecordManagement.GetInstance().SaveToDB();

            vm.ReadRecordDB();

            CoolMainContent.loginViewModel.UpdateNewRecordNum();
        }

        /// <summary>
        /// Opens the clicked record. It is marked bOpen, its file list and voice path are loaded
        /// into vm, and any earlier preview is replaced by a new non-modal preview. The selection
        /// is then cleared and the store saved so that bOpen persists.
        /// </summary>
        private void Page_HaveRecord_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {


            // Clearing the selection below raises this event again with -1, and this check ends
            // that second call.
            if (Page_HaveRecord.SelectedIndex < 0)
            {
                return;
            }

            if (!vm.MeetRecordInfoList[Page_HaveRecord.SelectedIndex].bOpen)
            {
                vm.MeetRecordInfoList[Page_HaveRecord.SelectedIndex].bOpen = true;
            }

            GC.Collect();

            vm.GetFileList(Page_HaveRecord.SelectedIndex);

            if (Localpreview != null)
            {
                Localpreview.Close();
                Localpreview = null;
            }

            vm.bSelectItemIWithVoice = vm.MeetRecordInfoList[Page_HaveRecord.SelectedIndex].IsVoiceFile;
            if (vm.bSelectItemIWithVoice)
            {
                vm.SelectIteVoiceFilePath = vm.MeetRecordInfoList[Page_HaveRecord.SelectedIndex].VoiceFilePath;
            }
            else
            {
                vm.SelectIteVoiceFilePath = string.Empty;
            }

            // The preview reads from the shared vm at this index, which is why GetFileList and the
            // voice fields are set on vm first.
            Localpreview = new PreviewLocalRecordWindow(vm, Page_HaveRecord.SelectedIndex);

            Localpreview.Owner = this;
            Localpreview.Show();


            // Clearing the selection lets a second click on the same record raise SelectionChanged
            // again.
            Page_HaveRecord.SelectedIndex = -1;

            MeetRecordManagement.GetInstance().SaveToDB();
        }

        /// <summary>
        /// Reuses a single server-record window, owned by this one, and refreshes its data each
        /// time it is shown.
        /// </summary>
        private void btn_ServerRecord_Click(object sender, RoutedEventArgs e)
        {
            if (serverRecordWindow == null)
            {
                serverRecordWindow = new ServerRecordWindow();
                serverRecordWindow.Owner = this;
            }

            serverRecordWindow.InitData();

            serverRecordWindow.Show();
        }

        /// <summary>
        /// Counts the selected records that are not yet uploaded. If there are none, a message is
        /// shown and nothing else happens. Otherwise a worker uploads them one after another and
        /// saves the store once at the end.
        /// </summary>
        private void btn_allUpdate_Click(object sender, RoutedEventArgs e)
        {
            int checkcount = 0;

           for(int i = 0; i < vm.MeetRecordInfoList.Count; i ++)
            {
                if (vm.MeetRecordInfoList[i].bSelected && (vm.MeetRecordInfoList[i].uploadFlag == false))
                    checkcount++;
            }

            if(checkcount == 0)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_SelectNoUploadRecord"));
                return;
            }

            Task.Factory.StartNew(() =>
            {
                progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBar.Value = 0;
                }));

                progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBarBorder.Visibility = Visibility.Visible;
                }));

                for (int i = 0; i < vm.MeetRecordInfoList.Count; i++)
                {
                    MeetRecordInfo record = vm.MeetRecordInfoList[i];
                    if ((record.bSelected) && (record.uploadFlag == false))
                    {
                        // Each record gets 100 / checkcount of the bar. For example, 3 records
                        // give 33 each, and a record with 5 files adds 33 / 5 = 6 per file. The
                        // final set to 100 covers the remainder.
                        string meetId = uploadRecord(record.folderId, record.title, 100 / checkcount);

                        if (!string.IsNullOrEmpty(meetId))
                        {
                            record.uploadFlag = true;
                            record.meetId = meetId;
                        }
                        // Deselected whether or not the upload succeeded, so failed records must
                        // be selected again to retry.
                        record.bSelected = false;
                    }
                }

                vm.bAllSelect = false;
                MeetRecordManagement.GetInstance().SaveToDB();

                progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBar.Value = 100;
                }));

                progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBarBorder.Visibility = Visibility.Hidden;
                }));
                

            });

        }

        /// <summary>
        /// After confirmation, walks the list from last to first and removes each selected record
        /// from the store. It then saves once, reloads the list, refreshes the count and clears
        /// select-all.
        /// </summary>
        private void btn_allDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MyMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_ConfirmDelete")) == false)
            {
                return;
            }

            for (int i = vm.MeetRecordInfoList.Count - 1; i >= 0; i--)
            {
                if (vm.MeetRecordInfoList[i].bSelected)
                {
                    MeetRecordManagement.GetInstance().DeleteMeetRecord(vm.MeetRecordInfoList[i]);
                }
            }

            MeetRecordManagement.GetInstance().SaveToDB();

            vm.ReadRecordDB();

            CoolMainContent.loginViewModel.UpdateNewRecordNum();

            vm.bAllSelect = false;
        }

        /// <summary>
        /// Exports each selected record. Its folder is zipped with CoolMainContent.zipPassword into
        /// a temp folder, copied to the chosen folder with the .asgx extension, and the temp zip is
        /// deleted. Cancelling the folder dialog exports nothing.
        /// </summary>
        private void btn_saveAs_Click(object sender, RoutedEventArgs e)
        {
            int checkcount = 0;

            for (int i = 0; i < vm.MeetRecordInfoList.Count; i++)
            {
                if (vm.MeetRecordInfoList[i].bSelected)
                    checkcount++;
            }

            if (checkcount == 0)
            {
                TimerMessageBox.Show(null, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_SelectSaveRecord"));
                return;
            }

            string outDir =  string.Empty;

            System.Windows.Forms.FolderBrowserDialog folderBrowserDialog = new WinForms.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == WinForms.DialogResult.OK)
            {
                outDir = folderBrowserDialog.SelectedPath;
            }
            else
            {
                return;
            }

            // Staging folder under the system temp path, created on first use.
            string tempPath = System.IO.Path.GetTempPath() + "elriria" + "\\";

            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }


            Task.Factory.StartNew(() =>
            {
                progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBar.Value = 0;
                }));

                progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBarBorder.Visibility = Visibility.Visible;
                }));

                int n = 0;
                for (int i = 0; i < vm.MeetRecordInfoList.Count; i++)
                {
                    if (vm.MeetRecordInfoList[i].bSelected)
                    {
                        // The title is cleaned with ReplaceBadCharOfFileName before use, because
                        // it becomes both the temp zip name and the exported file name.
                        string fileName = CommonFunction.ReplaceBadCharOfFileName(vm.MeetRecordInfoList[i].title);
                        string zipPath = tempPath + fileName + ".zip";
                        string dirPath = vm.MeetRecordInfoList[i].folderId;
                        // A record whose folder no longer exists is skipped but is still
                        // deselected below.
                        if (Directory.Exists(dirPath))
                        {
                            ZipHelper.ZipDir(dirPath, zipPath, 5, CoolMainContent.zipPassword);

                            string newPath = outDir + "\\" + fileName + ".asgx";
                            // Avoids overwriting an earlier export. If "Notes.asgx" exists, the
                            // loop tries "Notes0.asgx", then "Notes1.asgx", and so on, appending
                            // the counter n.
                            while (File.Exists(newPath))
                            {
                                newPath = outDir + "\\" + fileName + n.ToString() + ".asgx";
                                n++;
                            }

                            File.Copy(zipPath, newPath, true);

                            // Deleting the temp zip keeps a later record with the same cleaned
                            // title from reusing it.
                            File.Delete(zipPath);
                        }


                        vm.MeetRecordInfoList[i].bSelected = false;
                    }
                }
                vm.bAllSelect = false;

                progressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBar.Value = 100;
                }));

                progressBarBorder.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    progressBarBorder.Visibility = Visibility.Hidden;
                }));

            });                 
        }
        #endregion


    }
}
