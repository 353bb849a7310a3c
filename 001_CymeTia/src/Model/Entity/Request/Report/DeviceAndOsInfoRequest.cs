namespace CymeTia.Model.Entity.Request.Report
{
    /// <summary>
    /// The uppercase rule for device_model and model is not enforced here, so callers must convert
    /// before sending.
    /// </summary>
    public class DeviceAndOsInfoRequest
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
        /// 产品型号名称, 大写
        /// </summary>
        public string model { get; set; }

        /// <summary>
        /// 操作系统版本
        /// </summary>
        public string os_version { get; set; }

        /// <summary>
        /// 操作系统类型
        /// </summary>
        public string type { get; set; }

        /// <summary>
        /// 程序版本
        /// </summary>
        public string version { get; set; }
    }
}
