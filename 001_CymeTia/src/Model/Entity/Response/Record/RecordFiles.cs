namespace CymeTia.Model.Entity.Response.Record
{
    public class GetRecordFilesResponse
    {
        public string code { get; set; }

        public string message { get; set; }

        public RecordFileInfo[] data { get; set; }
    }

    /// <summary>
    /// Shares its name with CymeTia.Model.RecordFileInfo. The namespace in scope decides which one
    /// is used.
    /// </summary>
    public class RecordFileInfo
    {
        public string create_time { get; set; }
        public string id { get; set; }

        public string name { get; set; }

        public string size { get; set; }

        public string timestamp { get; set; }

        public string url { get; set; }
    }
}
