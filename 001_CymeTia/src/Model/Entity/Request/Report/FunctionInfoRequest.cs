namespace CymeTia.Model.Entity.Request.Report
{
    /// <summary>
    /// The rule that click is at least 1 is not checked here, so 0 or negative values serialize
    /// unchanged.
    /// </summary>
    public class FunctionInfoRequest
    {
        /// <summary>
        /// 点击次数, 大于等于1
        /// </summary>
        public int click { get; set; }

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
