namespace CymeTia.Model.Entity.Request.Report
{
    /// <summary>
    /// 功能使用汇报
    /// </summary>
    public class ReminderRequest
    {
        /// <summary>
        /// 设备ID编码
        /// </summary>
        public string device_id { get; set; }

        /// <summary>
        /// 设备型号编码, 大写
        /// </summary>
        public string device_model { get; set; }

        /// <summary>
        /// 周期的底部时间
        /// </summary>
        public long end { get; set; }

        /// <summary>
        /// 周期的顶部时间
        /// </summary>
        public long start { get; set; }
    }
}
