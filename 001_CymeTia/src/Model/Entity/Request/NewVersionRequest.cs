namespace CymeTia.Model.Entity.Request
{
    public class NewVersionRequest
    {
        /// <summary>
        /// 操作系统类型
        /// </summary>
        public string os_type { get; set; }

        /// <summary>
        /// 语言
        /// </summary>
        public string lang { get; set; }

        /// <summary>
        /// 产品类型
        /// </summary>
        public string product_type { get; set; }

        /// <summary>
        /// 软件版本号, 当前软件版本
        /// </summary>
        public string soft_version { get; set; }

        public string product_id { get; set; }

        public string place { get; set; }
    }
}
