/*
 * Declares the callback signatures for speech transcription results and status, and the status
 * values passed to the status callback.
 */
using CymeTia.TencentCloud.ASR;

namespace CymeTia.TencentCloud
{
    /// <summary>
    /// 腾讯云服务的回调
    /// </summary>
    public static class TencentDelegate
    {
        /// <summary>语音转写结果（服务返回的 json）</summary>
        public delegate void TranlateTextResult(string result);

        /// <summary>语音转写状态</summary>
        public delegate void TranlateTextStatus(eTranlateTextStatus status);
    }
}

namespace CymeTia.TencentCloud.ASR
{
    /// <summary>
    /// 语音转写状态：连接打开后即可进入（Entry）发送语音
    /// </summary>
    public enum eTranlateTextStatus
    {
        Opened,
        /// <summary>
        /// Entry is an alias carrying Opened's value, so the two compare equal.
        /// </summary>
        Entry = Opened,
        Tranlating,
        Finished
    }
}
