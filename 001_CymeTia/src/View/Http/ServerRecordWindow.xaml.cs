/*
 * Lists a user's server-side meeting records and lets the user rename, delete, share, preview and
 * batch-export them. InitData loads on a BackgroundWorker: GetData fills the view model's
 * tempInfoList off the UI thread, and the completed handler copies it into the bound
 * MeetRecordInfoList. Rename and delete call the view model first. Only on success do they update
 * the row and the matching entries in the MeetRecordManagement singleton, which is saved to its
 * database. Closing hides the window and empties both lists, so InitData must run again before
 * reuse. Export zips each selected record's local folder under serverPath on a pool thread.
 */
using CymeTia.Common;
using CymeTia.Helper;
using CymeTia.Model;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CoolMainContent = CymeTia.Common.APSla.CoolMainContent;


namespace CymeTia.View.Http
{
    /// <summary>
    /// ServerRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ServerRecordWindow : Window
    {
        ServerRecordViewModel serverRecordViewModel = null;

        /// <summary>
        /// A new worker is created on every InitData call, so each call adds its own handlers and
        /// starts a fresh load.
        /// </summary>
        BackgroundWorker bgMeet;
        /// <summary>
        /// Holds the one preview window this window keeps open; selecting another record closes it
        /// before opening a new one.
        /// </summary>
        PreviewServerRecordWindow previewServerRecordWindow;

        public ServerRecordWindow()
        {
            InitializeComponent();
            serverRecordViewModel = new ServerRecordViewModel();
            this.DataContext = serverRecordViewModel;
        }

        public void InitData()
        {
            serverRecordViewModel.bAllSelect = false;
            bgMeet = new BackgroundWorker();
            bgMeet.WorkerReportsProgress = true;
            bgMeet.DoWork += bgMeet_DoWork;
            bgMeet.ProgressChanged += bgMeet_ProgressChanged;
            bgMeet.RunWorkerCompleted += bgMeet_RunWorkerCompleted;
            bgMeet.RunWorkerAsync();
        }

        private void bgMeet_DoWork(object sender, DoWorkEventArgs e)
        {
            // Invoke blocks until the waiting overlay is visible, so it shows before the slow
            // GetData call starts.
            this.Dispatcher.Invoke(new Action(() =>
            {
                grid_waiting.Visibility = Visibility.Visible;
            }));


            // The "0%" reset is queued at Background priority rather than waited on. GetData
            // receives tb_load and may update it as loading goes on.
            tb_load.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
            {
                tb_load.Text = "0%";
            }));
            GetData();
        }

        private void bgMeet_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        private void bgMeet_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A load error only shows a message. The list is still rebuilt from whatever
            // tempInfoList holds, and the no-record page shows if it is empty.
            if (e.Error != null) TimerMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"));
            if (serverRecordViewModel.tempInfoList.Count == 0)
            {
                Page_NoRecord.Visibility = Visibility.Visible;
            }
            else
            {
                Page_NoRecord.Visibility = Visibility.Collapsed;
            }
            // The bound list is cleared and refilled one item at a time from tempInfoList, so the
            // visible rows always mirror the last load.
            serverRecordViewModel.MeetRecordInfoList.Clear();
            GC.Collect();

            for (int i = 0; i < serverRecordViewModel.tempInfoList.Count; i++)
            {
                serverRecordViewModel.MeetRecordInfoList.Add(serverRecordViewModel.tempInfoList[i]);
            }
            grid_waiting.Visibility = Visibility.Collapsed;
            System.Diagnostics.Trace.WriteLine("加载完成");
        }

        public void GetData()
        {
            serverRecordViewModel.GetUserFolder();
            serverRecordViewModel.GetAllRecordFirstFile(tb_load);
        }

        #region Ui

        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Both lists are emptied and the window is hidden, not closed, so the same instance
            // can be shown again after another InitData.
            serverRecordViewModel.MeetRecordInfoList.Clear();
            serverRecordViewModel.tempInfoList.Clear();
            GC.Collect();
            this.Hide();
        }

        private void btn_ModifyTitle_Click(object sender, RoutedEventArgs e)
        {
            // The row is matched by meetId. Its title is copied into modifyText as the starting
            // edit text. The container at the same index in listbox.Items is then looked up to
            // find the tb_modifyText box in its template, place the caret after the text and focus
            // it.
            MeetRecordInfo info = (MeetRecordInfo)((Button)sender).DataContext;
            for (int i = 0; i < serverRecordViewModel.MeetRecordInfoList.Count; i++)
            {
                if (info.meetId == serverRecordViewModel.MeetRecordInfoList[i].meetId)
                {
                    serverRecordViewModel.MeetRecordInfoList[i].bModifyText = true;
                    serverRecordViewModel.MeetRecordInfoList[i].modifyText = serverRecordViewModel.MeetRecordInfoList[i].title;
                    ListBoxItem myListBoxItem = (ListBoxItem)(listbox.ItemContainerGenerator.ContainerFromItem(listbox.Items[i]));

                    TextBox myTextBox = myListBoxItem.Template.FindName("tb_modifyText", myListBoxItem) as TextBox;
                    myTextBox.SelectionStart = myTextBox.Text.Length;
                    myTextBox.Focus();
                }
            }
        }

        private void tb_modifyText_LostFocus(object sender, RoutedEventArgs e)
        {
            // Leaving the edit box always ends edit mode. If the text equals the current title, no
            // rename request is sent. Otherwise a successful RenameRecord updates the row's title
            // and every matching local record, saving after each match. A failed rename keeps the
            // old title and shows an error.
            MeetRecordInfo info = (MeetRecordInfo)((TextBox)sender).DataContext;
            for (int i = 0; i < serverRecordViewModel.MeetRecordInfoList.Count; i++)
            {
                if (info.meetId == serverRecordViewModel.MeetRecordInfoList[i].meetId)
                {
                    serverRecordViewModel.MeetRecordInfoList[i].bModifyText = false;
                    if (info.modifyText == serverRecordViewModel.MeetRecordInfoList[i].title) return;
                    if (serverRecordViewModel.RenameRecord(info.meetId, serverRecordViewModel.MeetRecordInfoList[i].modifyText))
                    {
                        serverRecordViewModel.MeetRecordInfoList[i].title = serverRecordViewModel.MeetRecordInfoList[i].modifyText;
                        for (int j = 0; j < MeetRecordManagement.GetInstance().MeetRecordInfoList.Count; j++)
                        {
                            if (MeetRecordManagement.GetInstance().MeetRecordInfoList[j].meetId == info.meetId)
                            {
                                MeetRecordManagement.GetInstance().MeetRecordInfoList[j].title = serverRecordViewModel.MeetRecordInfoList[i].modifyText;
                                MeetRecordManagement.GetInstance().SaveToDB();
                            }
                        }
                        return;
                    }
                    else
                    {
                        TimerMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RenameFailed"));
                        return;
                    }
                }
            }
        }

        private void btn_Upload_Click(object sender, RoutedEventArgs e)
        {
            // The share dialog is modal and works on the clicked row's record.
            MeetRecordInfo info = (MeetRecordInfo)((Button)sender).DataContext;
            ReQRCodeShareWindow window = new ReQRCodeShareWindow();
            window.InitData(info);
            window.ShowDialog();
        }

        private void btn_deleteRecord_Click(object sender, RoutedEventArgs e)
        {
            // Nothing happens unless the confirmation returns true.
            bool? result = MyMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_ConfirmDelete"));
            if (result == true)
            {
                MeetRecordInfo info = (MeetRecordInfo)((Button)sender).DataContext;
                // After the server delete succeeds, the row is removed from the view. Matching
                // local records get uploadFlag false and an empty meetId and are saved. The
                // record's cached folder under serverPath is deleted, using the id held in info.
                if (serverRecordViewModel.DeleteRecord(info.meetId))
                {
                    for (int i = 0; i < serverRecordViewModel.MeetRecordInfoList.Count; i++)
                    {
                        if (serverRecordViewModel.MeetRecordInfoList[i].meetId == info.meetId)
                        {
                            serverRecordViewModel.MeetRecordInfoList.Remove(serverRecordViewModel.MeetRecordInfoList[i]);
                            for (int j = 0; j < MeetRecordManagement.GetInstance().MeetRecordInfoList.Count; j++)
                            {
                                if (MeetRecordManagement.GetInstance().MeetRecordInfoList[j].meetId == info.meetId)
                                {
                                    MeetRecordManagement.GetInstance().MeetRecordInfoList[j].uploadFlag = false;
                                    MeetRecordManagement.GetInstance().MeetRecordInfoList[j].meetId = string.Empty;
                                    MeetRecordManagement.GetInstance().SaveToDB();
                                }
                            }

                            CommonFunction.DeleteDir(serverRecordViewModel.serverPath + info.meetId);
                        }
                    }
                }
            }
        }

        private void listbox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler sets SelectedIndex to -1 at its end, which raises this event again. This
            // guard makes that second call return at once.
            if (listbox.SelectedIndex < 0) return;

            serverRecordViewModel.RecordFileInfoList.Clear();
            GC.Collect();
            serverRecordViewModel.RecordFileInfoList = serverRecordViewModel.GetRecordFile(serverRecordViewModel.MeetRecordInfoList[listbox.SelectedIndex].meetId);
            int page = 1;
            for (int i = 0; i < serverRecordViewModel.RecordFileInfoList.Count; i++)
            {
                // Each file gets a "position/total" label. Three files become "1/3", "2/3" and
                // "3/3".
                serverRecordViewModel.RecordFileInfoList[i].index = string.Format("{0}/{1}", page++, serverRecordViewModel.RecordFileInfoList.Count);
            }
            if (previewServerRecordWindow != null)
            {
                previewServerRecordWindow.Close();
                previewServerRecordWindow = null;
            }
            previewServerRecordWindow = new PreviewServerRecordWindow(serverRecordViewModel,serverRecordViewModel.MeetRecordInfoList[listbox.SelectedIndex]);
            previewServerRecordWindow.Owner = this;
            previewServerRecordWindow.Show();
            // Clearing the selection lets the same row be clicked again to reopen its preview.
            listbox.SelectedIndex = -1;
        }
        #endregion

        private void downloadFile_Click(object sender, RoutedEventArgs e)
        {
            string outDir = string.Empty;
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                outDir = dialog.SelectedPath;
            }
            else
            {
                return;
            }
            // Export runs on a pool thread, so every control update goes through BeginInvoke.
            // It works on a copy of the list taken here, so deleting a record or closing the
            // window during the export does not shift or empty the list it walks.
            var records = serverRecordViewModel.MeetRecordInfoList.ToList();
            Task.Factory.StartNew(() =>
            {
                progressBar.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    progressBar.Value = 0;
                }));
                progressBarBorder.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    progressBarBorder.Visibility = Visibility.Visible;
                }));
                var num = records.Where(p => p.bSelected).Count();
                // The step is 100 divided by the number of selected records, using integer
                // division. With 3 selected, each adds 33 for a total of 99, and the final update
                // sets the bar to 100. With none selected, the loop writes nothing and the bar
                // just shows 100 and hides.
                var step = num == 0 ? 0 : 100 / num;
                // This suffix counter is shared by all records in one export. If "A.asgx" exists,
                // it tries "A1.asgx", "A2.asgx" and so on, and the next record with a clash starts
                // from where the counter stopped.
                int i = 1;
                for (int j = 0; j < records.Count; j++)
                {
                    if (records[j].bSelected)
                    {
                        // GetRecordFile is called for each selected record before its folder is
                        // checked and zipped; its return value is not used here.
                        serverRecordViewModel.GetRecordFile(records[j].meetId);
                        string tempFilePath = Path.GetTempPath() + "elriria\\";
                        if (!Directory.Exists(tempFilePath))
                        {
                            Directory.CreateDirectory(tempFilePath);
                        }
                        // The title is passed through ReplaceBadCharOfFileName before it names
                        // both the temp zip and the output file.
                        string temp = CommonFunction.ReplaceBadCharOfFileName(records[j].title);
                        string realSaveTempPath = tempFilePath + temp + ".zip";
                        string localDir = serverRecordViewModel.serverPath + records[j].meetId;
                        string outDirResult = outDir + "\\" + temp + ".asgx";
                        while (true)
                        {
                            if (File.Exists(outDirResult))
                            {
                                outDirResult = outDir + "\\" + temp + i.ToString() + ".asgx";
                                i++;
                            }
                            else
                            {
                                break;
                            }
                        }
                        // If the record has no local folder, no file is written, but progress
                        // still advances and the record is still deselected.
                        if (Directory.Exists(localDir))
                        {
                            ZipHelper.ZipDir(localDir, realSaveTempPath, 5, CoolMainContent.zipPassword);
                            File.Copy(realSaveTempPath, outDirResult, true);
                            File.Delete(realSaveTempPath);
                        }
                        progressBar.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                        {
                            progressBar.Value += step;
                        }));
                        // ToList copied references, so this clears bSelected on the same objects
                        // shown in the bound list.
                        records[j].bSelected = false;
                    }
                }
                progressBar.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    progressBar.Value = 100;
                }));
                progressBarBorder.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
                {
                    progressBarBorder.Visibility = Visibility.Collapsed;
                }));
            });
        }
    }
}
