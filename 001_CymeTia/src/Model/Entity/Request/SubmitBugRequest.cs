namespace CymeTia.Model.Entity.Request
{
    /// <summary>
    /// Both fields are sent as plain strings. context is not trimmed or limited here.
    /// </summary>
    public class SubmitBugRequest
    {
        /// <summary>
        /// 用户ID
        /// </summary>
        public string user_id { get; set; }

        /// <summary>
        /// 提交的BUG信息
        /// </summary>
        public string context { get; set; }
    }
}
