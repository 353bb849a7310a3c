/*
 * View model for meeting records held on a server and cached locally under serverPath.
 * GetUserFolder turns the folder listing into MeetRecordInfo entries in tempInfoList, newest
 * created_at first, and creates a cache directory for each meeting. GetRecordFile lists one
 * meeting's files and downloads any that are not cached yet through DownLoadFile.
 * GetAllRecordFirstFile uses it to set thumbnails. FunctionCommand handles select-all, delete and
 * download on the bound MeetRecordInfoList. Download repackages each selected meeting's cached
 * files into a password-protected zip saved with an .asgx extension. Every request sends the
 * access token of CoolMainContent.loginViewModel, and success is the string code "200".
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Model;
using CymeTia.Model.Entity.Request;
using CymeTia.Model.Entity.Response;
using CymeTia.Model.Entity.Response.Record;
using CymeTia.View.Msg;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using System.Windows.Threading;
using Application = System.Windows.Application;
using DragDropEffects = System.Windows.DragDropEffects;
using MessageBox = System.Windows.MessageBox;
using RecordFileInfo = CymeTia.Model.RecordFileInfo;

namespace CymeTia.ViewModel
{
    public class ServerRecordViewModel : ViewModelBase
    {
        private bool _bAllSelect = false;
        private bool _bSelectItemIWithVoice = false;
        private int _progressBarValue = 0;
        private bool _progressBarVisibility = false;
        private ObservableCollection<MeetRecordInfo> meetRecordInfoList = new ObservableCollection<MeetRecordInfo>();
        private ObservableCollection<RecordFileInfo> recordFileInfoList = new ObservableCollection<RecordFileInfo>();
        /// <summary>
        /// Local cache root; each meeting gets a subdirectory named by its meetId.
        /// </summary>
        public string serverPath = string.Empty;
        /// <summary>
        /// Filled by GetUserFolder and used by GetAllRecordFirstFile; it is separate from the bound
        /// MeetRecordInfoList.
        /// </summary>
        public List<MeetRecordInfo> tempInfoList = new List<MeetRecordInfo>();

        public ServerRecordViewModel()
        {
            // The cache root is created here so that later per-meeting directories can be created
            // directly under it.
            this.serverPath = CoolMainContent.ElririaLoginUserRecordPath + "\\Server\\";
            if (!Directory.Exists(this.serverPath))
            {
                Directory.CreateDirectory(this.serverPath);
            }
        }

        /// <summary>
        /// 全选
        /// </summary>
        public bool bAllSelect
        {
            get { return this._bAllSelect; }
            set
            {
                this._bAllSelect = value;
                this.RaisePropertyChanged("bAllSelect");
            }
        }

        /// <summary>
        /// 当前列表
        /// </summary>
        public ObservableCollection<MeetRecordInfo> MeetRecordInfoList
        {
            get { return meetRecordInfoList; }
            set
            {
                this.meetRecordInfoList = value;
                this.RaisePropertyChanged("MeetRecordInfoList");
            }
        }

        public ObservableCollection<RecordFileInfo> RecordFileInfoList
        {
            get { return this.recordFileInfoList; }
            set
            {
                this.recordFileInfoList = value;
                this.RaisePropertyChanged("RecordFileInfoList");
            }
        }

        public bool bSelectItemIWithVoice
        {
            get { return _bSelectItemIWithVoice; }
            set
            {
                _bSelectItemIWithVoice = value;
                this.RaisePropertyChanged("bSelectItemIWithVoice");
            }
        }

        /// <summary>
        /// 进度条值
        /// </summary>
        public int ProgressBarValue
        {
            get { return _progressBarValue; }
            set
            {
                _progressBarValue = value;
                this.RaisePropertyChanged("ProgressBarValue");
            }
        }

        /// <summary>
        /// 进度条可视化
        /// </summary>
        public bool ProgressBarVisibility
        {
            get { return _progressBarVisibility; }
            set
            {
                _progressBarVisibility = value;
                this.RaisePropertyChanged("ProgressBarVisibility");
            }
        }

        /// <summary>
        /// Clears tempInfoList first, so a failed request leaves it empty and shows the server
        /// message, or localized request-failure text when nothing could be deserialized.
        /// </summary>
        public void GetUserFolder()
        {
            this.tempInfoList.Clear();
            GC.Collect();
            var ret = (GetServerRecordFolderResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().GetRecordFile("https://api.meeting-records.example/public/self-folder", CoolMainContent.loginViewModel.userInfoResponse.access_token), typeof(GetServerRecordFolderResponse));
            if (ret != null && ret.code == "200")
            {

                for (int i = 0; i < ret.data.Count(); i++)
                {
                    MeetRecordInfo info = new MeetRecordInfo();
                    info.bSelected = false;
                    info.createTime = ret.data[i].create_time;
                    info.created_at = ret.data[i].created_at;
                    info.timestamp = ret.data[i].timestamp;
                    info.meetId = ret.data[i].id;

                    // Ensures the cache directory exists before GetRecordFile or DownLoadFile
                    // write into it.
                    string dir = this.serverPath + info.meetId;
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                    }
                    info.title = ret.data[i].meeting_name;
                    // Entries from the server are marked uploaded and openable.
                    info.uploadFlag = true;
                    info.bOpen = true;
                    this.tempInfoList.Add(info);
                }

                // Replaces the list with a new instance sorted newest first, so a reference taken
                // before this call still points at the old list.
                this.tempInfoList = new List<MeetRecordInfo>(from item in this.tempInfoList orderby item.created_at descending select item);
            }
            else
            {
                MessageBox.Show(ret != null ? ret.message : CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"), "ElriRia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
        }

        /// <summary>
        /// Fetches the file list of every meeting, downloading any uncached files, and takes the
        /// first path by name as the thumbnail. Progress steps are 100 / count rounded to 3
        /// decimals, e.g. 3 meetings give 33.333 and show 34%, 67% and 100%. With no meetings the
        /// loop does not run.
        /// </summary>
        public void GetAllRecordFirstFile(TextBlock tb)
        {
            var detail = Math.Round((100.0 / this.tempInfoList.Count), 3);
            for (int i = 0; i < this.tempInfoList.Count; i++)
            {
                this.tempInfoList[i].thumbnail = GetRecordFile(this.tempInfoList[i].meetId).FirstOrDefault()?.filePath;
                double value = Math.Ceiling((i + 1) * detail);
                // Text changes are posted to the TextBlock's dispatcher at Background priority, so
                // this loop can run off the UI thread.
                tb.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(delegate
                {
                    tb.Text = string.Format("{0}%", (value > 100 ? 100 : value));
                }));
            }
        }

        #region 获取对应文件

        /// <summary>
        /// Returns the meeting's files sorted by name, downloading each missing one into
        /// serverPath\meetId. A non-200 code shows a message and returns an empty list. An
        /// exception shows its message and returns whatever was added before it, unsorted.
        /// </summary>
        public ObservableCollection<RecordFileInfo> GetRecordFile(string meetId)
        {
            ObservableCollection<RecordFileInfo> fileInfoList = new ObservableCollection<RecordFileInfo>();
            try
            {
                string strUrl = "https://api.meeting-records.example/public/meeting-files/" + meetId;
                var ret = (GetRecordFilesResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().GetUserFolder(strUrl, CoolMainContent.loginViewModel.userInfoResponse.access_token), typeof(GetRecordFilesResponse));

                if (ret != null && ret.code == "200")
                {
                    if (ret.data.Count() > 0)
                    {
                        for (int i = 0; i < ret.data.Count(); i++)
                        {
                            string meetDir = this.serverPath + meetId;
                            string localPath = meetDir + "\\" + ret.data[i].name;
                            // Server-supplied names such as "..\x" or absolute paths resolve
                            // outside the meeting folder and are skipped.
                            if (!IsInsideFolder(meetDir, localPath))
                            {
                                continue;
                            }
                            RecordFileInfo info = new RecordFileInfo();
                            info.bSelected = false;
                            info.filePath = localPath;
                            // An existing cached file is reused as-is; DownLoadFile deletes a file
                            // whose download failed, so that file is fetched again on the next
                            // call.
                            if (!File.Exists(info.filePath))
                            {
                                DownLoadFile(info.filePath, ret.data[i].url);
                            }
                            info.fileName = ret.data[i].name;
                            info.id = ret.data[i].id;
                            info.create_time = ret.data[i].create_time;
                            fileInfoList.Add(info);
                        }
                        // Sorting by name makes FirstOrDefault in GetAllRecordFirstFile pick the
                        // alphabetically first file.
                        fileInfoList = new ObservableCollection<RecordFileInfo>(from item in fileInfoList orderby item.fileName select item);
                    }
                }
                else {
                    MessageBox.Show(ret != null ? ret.message : CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"), "ElriRia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "ElriRia", MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            return fileInfoList;
        }

        /// <summary>
        /// Normalizes the folder to end in exactly one separator, then requires a case-insensitive
        /// prefix match plus extra characters. For example, with folder C:\S\12 the path C:\S\123\a
        /// fails the prefix check, and C:\S\12 itself fails the length check.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string baseDir = Path.GetFullPath(folder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string fullPath = Path.GetFullPath(path);
            return fullPath.StartsWith(baseDir, StringComparison.OrdinalIgnoreCase) && fullPath.Length > baseDir.Length;
        }
        #endregion

        #region 删除会议
        /// <summary>
        /// Shows the response's error text, or localized failure text, when the deletion is not
        /// confirmed.
        /// </summary>
        public bool DeleteRecord(string meetId)
        {
            string strUrl = "https://api.meeting-records.example/public/self-folder/" + meetId;
            var ret = (BaseResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().DeleteRecord(strUrl, CoolMainContent.loginViewModel.userInfoResponse.access_token), typeof(BaseResponse));
            if (ret != null && ret.code == "200")
            {
                return true;
            }
            else
            {
                MessageBox.Show(ret != null ? ret.error : CommonViewModel.Current.LanguageDefn.GetTextValue("Text_RequestFail"), "ElriRia");
                return false;
            }
        }
        #endregion

        #region 重命名
        /// <summary>
        /// Reports failure only through the return value, without showing a message.
        /// </summary>
        public bool RenameRecord(string meetId, string newName)
        {
            RenameRecordRequest obj = new RenameRecordRequest();
            obj.meeting_id = meetId;
            obj.new_name = newName;
            string strUrl = "https://api.meeting-records.example/public/self-folder";
            var ret = (BaseResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().RenameRecord(strUrl, CoolMainContent.loginViewModel.userInfoResponse.access_token, obj), typeof(BaseResponse));
            if (ret != null && ret.code == "200")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region 删除对应文件
        public static bool DeleteFile(string fileId)
        {
            string strUrl = "https://api.meeting-records.example/public/meeting-file/" + fileId;
            var ret = (BaseResponse)JsonConvert.DeserializeObject(HttpHelper.GetInstance().DeleteFile(strUrl, CoolMainContent.loginViewModel.userInfoResponse.access_token), typeof(BaseResponse));
            if (ret != null && ret.code == "200")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #region command

        /// <summary>
        /// Each read creates a new RelayCommand whose CanExecute is always true; the string
        /// parameter chooses the action.
        /// </summary>
        public ICommand FunctionCommand
        {
            get
            {
                return new RelayCommand<string>(parameter =>
                {
                    switch (parameter)
                    {
                        case "bAllSelect":
                            // Copies the current bAllSelect value onto every row of the bound
                            // list.
                            if (this.bAllSelect)
                            {
                                for (int i = 0; i < this.MeetRecordInfoList.Count; i++)
                                {
                                    this.MeetRecordInfoList[i].bSelected = true;
                                }
                            }
                            else
                            {
                                for (int i = 0; i < this.MeetRecordInfoList.Count; i++)
                                {
                                    this.MeetRecordInfoList[i].bSelected = false;
                                }
                            }
                            break;
                        case "delete":
                            {
                                bool? bDelete = MyMessageBox.Show(null, "删除后不可恢复，确认删除吗？");
                                if (bDelete == true)
                                {
                                    // Selected rows are collected first because removing rows from
                                    // MeetRecordInfoList while indexing through it would skip
                                    // entries.
                                    ObservableCollection<MeetRecordInfo> deleteList = new ObservableCollection<MeetRecordInfo>();
                                    for (int i = 0; i < this.MeetRecordInfoList.Count; i++)
                                    {
                                        if (this.MeetRecordInfoList[i].bSelected)
                                            deleteList.Add(this.MeetRecordInfoList[i]);
                                    }

                                    for (int j = 0; j < deleteList.Count; j++)
                                    {
                                        // A row is removed locally only after the server confirms
                                        // deletion. Matching local records then lose their upload
                                        // flag and meetId, the database is saved once per match,
                                        // and the cache directory is deleted.
                                        if (DeleteRecord(deleteList[j].meetId))
                                        {
                                            this.MeetRecordInfoList.Remove(deleteList[j]);
                                            for (int i = 0; i < MeetRecordManagement.GetInstance().MeetRecordInfoList.Count; i++)
                                            {
                                                if (MeetRecordManagement.GetInstance().MeetRecordInfoList[i].meetId == deleteList[j].meetId)
                                                {
                                                    MeetRecordManagement.GetInstance().MeetRecordInfoList[i].uploadFlag = false;
                                                    MeetRecordManagement.GetInstance().MeetRecordInfoList[i].meetId = string.Empty;
                                                    MeetRecordManagement.GetInstance().SaveToDB();
                                                }
                                            }

                                            Common.CommonFunction.DeleteDir(this.serverPath + deleteList[j].meetId);
                                        }
                                    }

                                    deleteList.Clear();
                                    this.bAllSelect = false;
                                }
                                break;
                            }
                        case "download":
                            {
                                FolderBrowserDialog fbd = new FolderBrowserDialog();
                                if (fbd.ShowDialog() == DialogResult.OK)
                                {
                                    // Packaging runs on a worker thread, and the progress
                                    // properties are set from that thread.
                                    Thread thread = new Thread(delegate ()
                                    {
                                        //吧线程要做的事放这里  
                                        {
                                            this.ProgressBarVisibility = true;
                                            this.ProgressBarValue = 0;
                                            string dstPath = fbd.SelectedPath;
                                            int selCount = this.MeetRecordInfoList.Where(p => p.bSelected == true).Count();
                                            // Integer step, e.g. 3 selected meetings give 33 each,
                                            // reaching 99 before the final assignment sets 100;
                                            // with nothing selected the step is 0.
                                            int detail = selCount > 0 ? 100 / selCount : 0;
                                            for (int i = 0; i < this.MeetRecordInfoList.Count; i++)
                                            {
                                                if (this.MeetRecordInfoList[i].bSelected)
                                                {
                                                    // Also downloads any uncached files, so the copies
                                                    // below read from the local cache.
                                                    ObservableCollection<RecordFileInfo> fileInfoList = GetRecordFile(this.MeetRecordInfoList[i].meetId);

                                                    string tempPath = System.IO.Path.GetTempPath() + "elriria\\";
                                                    if (!Directory.Exists(tempPath))
                                                    {
                                                        Directory.CreateDirectory(tempPath);
                                                    }
                                                    // Staging directory under %TEMP%\elriria, named by
                                                    // meetId and removed after zipping.
                                                    string strDir = tempPath + this.MeetRecordInfoList[i].meetId;
                                                    if (!Directory.Exists(strDir))
                                                    {
                                                        Directory.CreateDirectory(strDir);
                                                    }
                                                    for (int j = 0; j < fileInfoList.Count; j++)
                                                    {
                                                        string destPath = strDir + "\\" + Path.GetFileName(fileInfoList[j].filePath);
                                                        // 文件已由 GetRecordFile 下载到本地缓存，从缓存复制
                                                        if (File.Exists(fileInfoList[j].filePath))
                                                        {
                                                            File.Copy(fileInfoList[j].filePath, destPath, true);
                                                        }
                                                    }

                                                    string strTitle = this.MeetRecordInfoList[i].title;
                                                    // Colons become dots before ReplaceBadCharOfFileName
                                                    // cleans the title for use as a file name.
                                                    strTitle = CommonFunction.ReplaceBadCharOfFileName(strTitle.Replace(':', '.'));
                                                    string zipTempPath = tempPath + strTitle + ".zip";


                                                    if (Directory.Exists(strDir))
                                                    {
                                                        // Compression level 5 with the shared zipPassword;
                                                        // ShowRecordViewModel opens these packages with the
                                                        // same password.
                                                        ZipHelper.ZipDir(strDir, zipTempPath, 5, CoolMainContent.zipPassword);
                                                    }

                                                    // The zip is saved in the chosen folder with an
                                                    // .asgx extension, overwriting a package of the same
                                                    // name.
                                                    System.IO.File.Copy(zipTempPath, dstPath + "\\" + strTitle + ".asgx", true);
                                                    System.IO.File.Delete(zipTempPath);
                                                    CommonFunction.DeleteDir(strDir);

                                                    this.ProgressBarValue += detail;
                                                    // The step is added once per finished meeting.
                                                    Thread.Sleep(100);
                                                }
                                            }
                                            this.ProgressBarValue = 100;
                                            this.ProgressBarVisibility = false;
                                        }
                                    });
                                    thread.Start();
                                }
                            }
                            break;
                    }
                },
                parameter => true);
            }
        }

        #endregion 

        #region
        /// <summary>
        /// Streams the response body straight into destPath. The writer is closed at the end of the
        /// using block before any delete, because the file cannot be deleted while it is still
        /// open.
        /// </summary>
        public void DownLoadFile(string destPath, string url)
        {
            bool bDownloaded;
            using (var writer = File.OpenWrite(destPath))
            {
                var client = new RestClient(HttpHelper.StandInUrl(url));
                var request = new RestRequest();
                // RestSharp hands the raw response stream to this writer instead of buffering the
                // body in memory.
                request.ResponseWriter = (responseStream) =>
                {
                    using (responseStream)
                    {
                        responseStream.CopyTo(writer);
                    }

                };
                var response = client.Execute(request);
                // IsSuccessful is false for transport errors and for non-success HTTP status
                // codes.
                bDownloaded = response.IsSuccessful;
            }
            // 下载失败或中断时删除残缺文件，下次会重新下载
            if (!bDownloaded)
            {
                File.Delete(destPath);
            }
        }
        #endregion
    }
}
