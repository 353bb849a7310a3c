namespace CymeTia.Model.Entity.Request.Report
{
    /// <summary>
    /// Carries only the device identity. This shape has no duration value.
    /// </summary>
    public class DeviceDurationRequest
    {
        /// <summary>
        /// 设备ID编码
        /// </summary>
        public string device_id { get; set; }

        /// <summary>
        /// 设备型号编码, 大写
        /// </summary>
        public string device_model { get; set; }
    }
}
