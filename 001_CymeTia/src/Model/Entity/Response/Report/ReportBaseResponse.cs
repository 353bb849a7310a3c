namespace CymeTia.Model.Entity.Response.Report
{
    public class ReportBaseResponse
    {
        /// <summary>
        /// 注意, 这里的code为int类型
        /// </summary>
        public int code { get; set; }

        /// <summary>
        /// DataInfo has no members, so any fields the server puts in data are dropped on
        /// deserialization.
        /// </summary>
        public DataInfo data { get; set; }

        /// <summary>
        /// 返回描述文字信息
        /// </summary>
        public string msg { get; set; }
    }

    /// <summary>
    /// 数据信息, 目前没有数据返回
    /// </summary>
    public class DataInfo
    {
    }
}
