/*
 * Holds two types: RecordInfo, one server record with its nested DeviceInfo, and
 * GetServerRecordFolderResponse, which wraps an array of them with a string code and message.
 */
namespace CymeTia.Model.Entity.Response.Record
{
    public class RecordInfo
    {
        public DeviceInfo device { get; set; }

        public string author { get; set; }

        public string create_time { get; set; }

        /// <summary>
        /// create_time, created_at and timestamp are three separate strings; nothing here converts
        /// or reconciles them.
        /// </summary>
        public string created_at { get; set; }

        public string timestamp { get; set; }

        public string id { get; set; }

        public string meeting_name { get; set; }

        /// <summary>
        /// 录音总时长
        /// </summary>
        public string size { get; set; }

        /// <summary>
        /// The only bool in the record; it is false unless the payload sets it.
        /// </summary>
        public bool show { get; set; }
    }

    public class GetServerRecordFolderResponse
    {
        /// <summary>
        /// Null unless the reply fills it; check before iterating.
        /// </summary>
        public RecordInfo[] data { get; set; }

        public string code { get; set; }

        public string message { get; set; }
    }
}
