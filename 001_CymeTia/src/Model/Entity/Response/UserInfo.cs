/*
 * User profile carried inside UserInfoResponse and WechatUserInfoResponse, mixing two flags, plain
 * strings and two arrays.
 */
namespace CymeTia.Model.Entity.Response
{
    public class UserInfo
    {
        public bool allow_save_file { get; set; }

        public string avatar { get; set; }

        /// <summary>
        /// bind_device is one string while device is an array; both are kept exactly as given.
        /// </summary>
        public string bind_device { get; set; }

        public string birthday { get; set; }

        public string[] device { get; set; }

        public string email { get; set; }

        /// <summary>
        /// Null when absent, like device, since neither array has an initializer.
        /// </summary>
        public EnterpriseInfo[] enterprise { get; set; }

        public string gender { get; set; }

        public string id { get; set; }

        public bool is_enterprise_user { get; set; }

        public string join_at { get; set; }

        public string last_login_at { get; set; }

        public string location { get; set; }

        public string nickname { get; set; }

        public string phone { get; set; }

        /// <summary>
        /// space_size and used_space are strings, so any free-space calculation must parse both
        /// first.
        /// </summary>
        public string space_size { get; set; }

        public string used_space { get; set; }
    }
}
