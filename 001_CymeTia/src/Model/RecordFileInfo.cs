/*
 * Selectable file entry for lists. Only bSelected raises PropertyChanged; index, title, paths and
 * times are plain properties, and time_stamp is a long here rather than a string. It shares its
 * name with the RecordFileInfo in Entity.Response.Record.
 */
using GalaSoft.MvvmLight;

namespace CymeTia.Model
{
    public class RecordFileInfo : ViewModelBase
    {
        private bool _bSelected;

        public string index { get; set; }

        public string title { get; set; }

        public string id { get; set; }

        public bool bSelected
        {
            get { return _bSelected; }
            set
            {
                _bSelected = value;
                RaisePropertyChanged("bSelected");
            }
        }

        public string filePath { get; set; }

        public string fileName { get; set; }

        public string create_time { get; set; }

        public long time_stamp { get; set; }
    }
}
