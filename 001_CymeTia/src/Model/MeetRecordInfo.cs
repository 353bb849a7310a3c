/*
 * Bindable meeting record for the UI. Most display state raises PropertyChanged through
 * MvvmLight's ViewModelBase, while identity and time fields are plain auto-properties that raise
 * nothing. Only bSelected is marked JsonIgnore; UI flags such as bOpen and ProccessBarValue are
 * not excluded from serialization. TranlateText holds ResultInfo items taken from the ASR response
 * types.
 */
using CymeTia.TencentCloud.ASR.Response;
using GalaSoft.MvvmLight;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace CymeTia.Model
{
    public class MeetRecordInfo : ViewModelBase
    {
        /// <summary>
        /// Plain auto-properties like uid, devId, folderId and the time fields never raise
        /// PropertyChanged, so a bound view does not refresh when they change.
        /// </summary>
        public string uid { get; set; }

        public string devId { get; set; }

        /// <summary>
        /// Starts as an empty string rather than null, so bound text shows blank before any value
        /// is set; thumbnail, modifyText and VoiceFilePath follow the same rule.
        /// </summary>
        private string _title = string.Empty;
        public string title
        {
            get { return _title; }
            set
            {
                _title = value;
                // The string must match the property name exactly; renaming the property without
                // this string stops bound views from updating. The same holds for every setter
                // below.
                RaisePropertyChanged("title");
            }
        }

        public string folderId { get; set; }

        /// <summary>
        /// An int with no range check; nothing here ties it to any unit.
        /// </summary>
        public int recordLength { get; set; }

        /// <summary>
        /// createTime, created_at and timestamp are three unrelated strings; none is derived from
        /// another.
        /// </summary>
        public string createTime { get; set; }

        public string created_at { get; set; }

        public string timestamp { get; set; }

        private bool _uploadFlag;
        public bool uploadFlag
        {
            get { return _uploadFlag; }
            set
            {
                _uploadFlag = value;
                RaisePropertyChanged("uploadFlag");
            }
        }

        private bool _bSelected;
        /// <summary>
        /// Selection state is kept out of JSON, so it is false again after a record is read back.
        /// </summary>
        [JsonIgnore]//忽略序列化
        public bool bSelected
        {
            get { return _bSelected; }
            set
            {
                _bSelected = value;
                RaisePropertyChanged("bSelected");
            }
        }

        private bool _bOpen;
        public bool bOpen
        {
            get { return _bOpen; }
            set
            {
                _bOpen = value;
                RaisePropertyChanged("bOpen");
            }
        }

        private string _thumbnail = string.Empty;
        public string thumbnail
        {
            get
            {
                return _thumbnail;
            }
            set
            {
                _thumbnail = value;
                RaisePropertyChanged("thumbnail");
            }
        }

        /// <summary>
        /// meetId sits apart from uid and folderId and, like them, raises no change notification.
        /// </summary>
        public string meetId { get; set; }


        private bool _bModifyText;
        public bool bModifyText
        {
            get
            {
                return _bModifyText;
            }
            set
            {
                _bModifyText = value;
                RaisePropertyChanged("bModifyText");
            }
        }

        private string _modifyText = string.Empty;
        public string modifyText
        {
            get
            {
                return _modifyText;
            }
            set
            {
                _modifyText = value;
                RaisePropertyChanged("modifyText");
            }
        }

        private bool _bProccessBar;
        public bool bProccessBar
        {
            get { return _bProccessBar; }
            set
            {
                _bProccessBar = value;
                RaisePropertyChanged("bProccessBar");
            }
        }

        /// <summary>
        /// Set as given with no clamping; any range limit lives in the bound control.
        /// </summary>
        private int _proccessBarValue;
        public int ProccessBarValue
        {
            get { return _proccessBarValue; }
            set
            {
                _proccessBarValue = value;
                RaisePropertyChanged("ProccessBarValue");
            }
        }

        private bool _isVoiceFile;
        public bool IsVoiceFile
        {
            get { return _isVoiceFile; }
            set
            {
                _isVoiceFile = value;
                RaisePropertyChanged("IsVoiceFile");
            }
        }


        private string _voiceFilePath = string.Empty;
        public string VoiceFilePath
        {
            get { return _voiceFilePath; }
            set
            {
                _voiceFilePath = value;
                RaisePropertyChanged("VoiceFilePath");
            }
        }

        private bool _isTranlateText;
        public bool IsTranlateText
        {
            get { return _isTranlateText; }
            set
            {
                _isTranlateText = value;
                RaisePropertyChanged("IsTranlateText");
            }
        }

        /// <summary>
        /// Starts as an empty list, not null. Its setter raises no PropertyChanged, and List gives
        /// no change events, so neither replacing the list nor adding to it refreshes a binding.
        /// </summary>
        private List<ResultInfo> _tranlateText = new List<ResultInfo>();
        public List<ResultInfo> TranlateText
        {
            get { return _tranlateText; }
            set { _tranlateText = value; }
        }
    }
}
