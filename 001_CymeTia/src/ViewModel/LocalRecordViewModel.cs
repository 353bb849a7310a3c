/*
 * Backs a view of locally stored meeting records: ReadRecordDB loads the list from a shared record
 * store, newest folder first, and switches between the empty-page and list-page flags. When a
 * record is picked, GetFileList fills FileInfoList from that record's folder and, for voice
 * records, computes each file's time offset from the first file. RenameRecord sends a rename
 * request to a web service with the logged-in user's token, and FunctionCommand applies the
 * select-all checkbox to every record.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Model;
using CymeTia.Model.Entity.Response;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Input;
using CymeTia.Model.Entity.Request;
using System.Linq;
using RestSharp.Extensions;

namespace CymeTia.ViewModel
{
    public class LocalRecordViewModel : ViewModelBase
    {
        private ObservableCollection<MeetRecordInfo> meetRecordInfoList = new ObservableCollection<MeetRecordInfo>();
        private ObservableCollection<RecordFileInfo> fileInfoList = new ObservableCollection<RecordFileInfo>();

		public string SelectIteVoiceFilePath = string.Empty;     

        public LocalRecordViewModel() 
        {

        }

		/// <summary>
		/// The list is rebuilt from the store on each call, so the view shows only what the store
		/// read.
		/// </summary>
		public void ReadRecordDB()
		{
			MeetRecordInfoList.Clear();
			GC.Collect();
			MeetRecordManagement.GetInstance()
				.ReadDB();
			// The collection is replaced rather than refilled, so the setter raises a change
			// notification and bound views rebind to the sorted list.
			MeetRecordInfoList = new ObservableCollection<MeetRecordInfo>(
				MeetRecordManagement.GetInstance().MeetRecordInfoList
				.OrderByDescending((item) => item.folderId));

			// The two page flags are always set as opposite values, so exactly one page is
			// visible.
			if (MeetRecordInfoList.Count > 0)
			{
				Page_NoRecordVisibility = false;
				Page_HaveRecordVisibility = true;
			}
			else
			{
				Page_NoRecordVisibility = true;
				Page_HaveRecordVisibility = false;
			}  
		}


        /// <summary>
        /// 会议记录列表
        /// </summary>
        public ObservableCollection<MeetRecordInfo> MeetRecordInfoList 
        {
            get
            {
				return meetRecordInfoList;
            }
            set
            {
                this.meetRecordInfoList = value;
                this.RaisePropertyChanged("MeetRecordInfoList");
            }
        }

		/// <summary>
		/// 会议记录具体视频文件
		/// </summary>
		public ObservableCollection<RecordFileInfo> FileInfoList
		{
			get
			{
				return fileInfoList;
			}
			set
			{
				this.fileInfoList = value;
				this.RaisePropertyChanged("FileInfoList");
			}
		}

        private bool _bAllSelect;
        public bool bAllSelect
        {
            get
            {
                return _bAllSelect;
            }
            set
            {
                this._bAllSelect = value;
                this.RaisePropertyChanged("bAllSelect");
            }
        }

		/// <summary>
		/// 页面状态
		/// </summary>
		private bool _Page_NoRecordVisibility;

		public bool Page_NoRecordVisibility
		{
			get
			{
				return _Page_NoRecordVisibility;
			}
			set
			{
				this._Page_NoRecordVisibility = value;
				this.RaisePropertyChanged("Page_NoRecordVisibility");
			}
		}

		private bool _Page_HaveRecordVisibility;
		public bool Page_HaveRecordVisibility
		{
			get
			{
				return _Page_HaveRecordVisibility;
			}
			set
			{
				this._Page_HaveRecordVisibility = value;
				this.RaisePropertyChanged("Page_HaveRecordVisibility");
			}
		}

        private bool _bSelectItemIWithVoice;

        public bool bSelectItemIWithVoice
        {
            get
            {
                return _bSelectItemIWithVoice;
            }
            set
            {
                this._bSelectItemIWithVoice = value;
                this.RaisePropertyChanged("bSelectItemIWithVoice");
            }
        }


		/// <summary>
		/// 会议条目选中事件
		/// </summary>
        public void GetFileList(int index)
		{
			// index refers to MeetRecordInfoList and must be in range; the record's folderId is
			// used as the directory path.
			FileInfoList.Clear();
			GC.Collect();
			DirectoryInfo TheFolder = new DirectoryInfo(MeetRecordInfoList[index].folderId);
			int iFileNum = 1;
			FileInfo[] PPTFileInfoArray = TheFolder.GetFiles();
			int iCount = PPTFileInfoArray.Length;
			foreach (FileInfo nextFile in PPTFileInfoArray)
			{
				RecordFileInfo fileInfo = new RecordFileInfo();

				// Labels like "2/5" follow the order GetFiles returns and are set before any
				// sorting.
				fileInfo.index = string.Format("{0}/{1}", iFileNum++, iCount);
				fileInfo.bSelected = false;
				fileInfo.filePath = nextFile.FullName;
				fileInfo.fileName = nextFile.Name;
                fileInfo.title = MeetRecordInfoList[index].title;

				FileInfoList.Add(fileInfo);
			}

            //查看是否是语音记录
            if (MeetRecordInfoList[index].IsVoiceFile && FileInfoList.Count>0)
            {
                // Voice files are sorted by name, and each name (without extension) is read as a
                // number. With "1000" and "1500", the offsets become 0 and 500. A name that is not
                // a number makes Convert.ToInt64 throw.
                FileInfoList = new ObservableCollection<RecordFileInfo>(FileInfoList.OrderBy((item)=>item.fileName));
                FileInfoList[0].time_stamp = 0;
                for (int i = 1; i < FileInfoList.Count;i++)
                {
                    FileInfoList[i].time_stamp = Convert.ToInt64(Path.GetFileNameWithoutExtension(FileInfoList[i].filePath)) - Convert.ToInt64(Path.GetFileNameWithoutExtension(FileInfoList[0].filePath));
                }
            }
		}

		/// <summary>
		/// Returns true only when the reply parses and its code is the string "200"; a reply that
		/// parses to null also yields false.
		/// </summary>
		public bool RenameRecord(string meetId,string newName)
		{
			RenameRecordRequest json = new RenameRecordRequest();
			json.meeting_id = meetId;
			json.new_name = newName;
			// The token is read from the login view model, so a user must be logged in first.
			string str = HttpHelper.GetInstance().RenameRecord("https://api.laser-meeting.example/public/self-folder", CoolMainContent.loginViewModel.userInfoResponse.access_token, json);

			BaseResponse baseMessage = (BaseResponse)JsonConvert.DeserializeObject(str, typeof(BaseResponse));

			if ((baseMessage == null) || (baseMessage.code != "200"))
			{
				return false;
			}
			return true;
		}

        /// <summary>
        /// 监听ListView中的Command
        /// </summary>
        public ICommand FunctionCommand
        {
            get
            {
                return new RelayCommand<string>((parameter) =>
                {
                    if (!string.IsNullOrEmpty(parameter))
                    {
                        switch (parameter)
                        {
                            // Copies the checkbox state to each record's bSelected, checking or
                            // clearing all of them at once.
                            case "bAllSelect":
								if (bAllSelect)
								{
									for (int i = 0; i < MeetRecordInfoList.Count; i++)
									{
										MeetRecordInfoList[i].bSelected = true;
									}
								}
								else
								{
									for (int i = 0; i < MeetRecordInfoList.Count; i++)
									{
										MeetRecordInfoList[i].bSelected = false;
									}
								}
                                break;
                            case "delete":
                                break;
                            case "upload":
                                break;
                            default:
                                break;
                        }
                    }
                }, (parameter) =>
                {
                    return true;
                });
            }
        }
    }
}
