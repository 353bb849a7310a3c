namespace CymeTia.Model.Entity.Request
{
    /// <summary>
    /// new_name is sent as given, with no emptiness or length check.
    /// </summary>
    public class RenameRecordRequest
    {
        /// <summary>
        /// 会话ID
        /// </summary>
        public string meeting_id { get; set; }

        /// <summary>
        /// 会话新名称
        /// </summary>
        public string new_name { get; set; }
    }
}
