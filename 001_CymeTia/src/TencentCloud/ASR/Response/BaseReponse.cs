/*
 * Plain property classes for one reply message: BaseReponse holds a status code, a message, voice
 * and message ids, a final flag and one nested ResultInfo, which carries a text segment with its
 * slice type, index, start and end times and word list.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;

namespace CymeTia.TencentCloud.ASR.Response
{
    public class BaseReponse
    {
        public int code { get; set; }
        public string message { get; set; }
        public string voice_id { get; set; }
        public string message_id { get; set; }
        public ResultInfo result { get; set; }
        public int final { get; set; }
    }

    public class ResultInfo
    {
        public int slice_type { get; set; }
        public int index { get; set; }
        public int start_time { get; set; }
        public int end_time { get; set; }
        public string voice_text_str { get; set; }
        public int word_size { get; set; }

        public List<string> word_list { get; set; }
    }
}
