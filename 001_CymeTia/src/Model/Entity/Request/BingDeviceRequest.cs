namespace CymeTia.Model.Entity.Request
{
    /// <summary>
    /// Both fields are sent as given. Nothing checks them here.
    /// </summary>
    public class BingDeviceRequest
    {
        /// <summary>
        /// 设备ID（激光笔批次号）
        /// </summary>
        public string device_id { get; set; }

        /// <summary>
        /// 用户ID
        /// </summary>
        public string user_id { get; set; }
    }
}
