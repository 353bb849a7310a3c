/*
 * Minimal reply shape: a string code plus message and error texts, with no data payload at all.
 */
namespace CymeTia.Model.Entity.Response
{
    public class BaseResponse
    {
        public string code { get; set; }

        /// <summary>
        /// 成功或者错误信息
        /// </summary>
        public string message { get; set; }

        /// <summary>
        /// 错误信息
        /// </summary>
        public string error { get; set; }
    }
}
