/*
 * Opens a signed WebSocket session and streams an audio file over it, reporting progress through
 * two caller-supplied delegates. The constructor builds a fixed parameter set, sorts and
 * percent-encodes it, and signs the host, path and query with HMAC-SHA1. It then opens the socket
 * with three handlers attached: Opened reports Opened, and Closed clears bStart and reports
 * Finished. MessageReceived drops the first message and forwards each later one as Tranlating plus
 * the raw text. TranslateText sends the file from a worker thread in 1280-byte binary frames, then
 * a JSON end message. The constructor does not wait for Opened, so the socket must be open before
 * TranslateText sends anything.
 */
using System.Net;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using WebSocket4Net;
using static CymeTia.TencentCloud.TencentDelegate;

namespace CymeTia.TencentCloud.ASR
{
    public class TencentASRHelper
    {
        private string APPID = "YOUR_APP_ID";
        /// <summary>
        /// SECRET_ID travels in the query as secretid, while SECRET_KEY only keys the HMAC and is
        /// never placed in the URL.
        /// </summary>
        private string SECRET_ID = "YOUR_SECRET_ID";
        private string SECRET_KEY = "YOUR_SECRET_KEY";

        private WebSocket web;
        /// <summary>
        /// Query parameters that are signed; they are sorted by key before joining, so the signed
        /// string does not depend on insertion order.
        /// </summary>
        private readonly Dictionary<string, string> _parameters = new Dictionary<string, string>();

        /// <summary>
        /// Receives the raw text of each forwarded message.
        /// </summary>
        private TranlateTextResult tranlateTextResult;
        /// <summary>
        /// Receives Opened, Tranlating and Finished as the socket changes state.
        /// </summary>
        private TranlateTextStatus tranlateTextStatus;

        /// <summary>
        /// All signing and connecting happens here, so each instance signs once and owns one socket
        /// session.
        /// </summary>
        public TencentASRHelper(TranlateTextResult resultCallback,TranlateTextStatus statusCallback)
        {
            this.tranlateTextResult = resultCallback;
            this.tranlateTextStatus = statusCallback;

            _parameters.Add("engine_model_type", "16k_zh");
            _parameters.Add("filter_dirty", "1");
            _parameters.Add("filter_modal", "1");
            _parameters.Add("needvad", "1");
            // Ten characters drawn from the digit set only.
            _parameters.Add("nonce", GetRandomString(10, true, false, false, false, ""));
            _parameters.Add("secretid", SECRET_ID);
            // Whole Unix seconds; the expiry below adds 86400, so a timestamp t yields t + 86400.
            string timestamp = GetTimeStamp();
            _parameters.Add("timestamp", timestamp);
            // 签名一天内有效
            _parameters.Add("expired", (long.Parse(timestamp) + 24 * 60 * 60).ToString());
            _parameters.Add("voice_format", "1");

            //generate signature
            var query = string.Join("&", _parameters.OrderBy(x => x.Key)
                .Select(x => PercentEncode(x.Key) + "=" + PercentEncode(x.Value)));
            // The signed string is host, path and query without the scheme; voice_id is appended
            // after the sorted parameters and is 16 letters drawn from the lowercase and uppercase
            // sets.
            var url = string.Format("asr.cloud.tencent.com/asr/v2/{0}?{1}&voice_id={2}", APPID, query, GetRandomString(16, false, true, true, false, ""));
            // The signature covers the URL before the signature parameter is appended, so it never
            // becomes part of its own input.
            var encrypt = ToHMacSha1(url, SECRET_KEY);

            // Base64 output can contain '+', '/' and '=', so it must be percent-encoded before it
            // goes into the query.
            var encode = PercentEncode(encrypt);
            url = Helper.HttpHelper.StandInUrl("wss://" + url + "&signature=" + encode);

            // Handlers are attached before Open so that the Opened event is not missed.
            web = new WebSocket(url);
            web.Opened += new EventHandler(Web_Opened);
            web.MessageReceived += new EventHandler<MessageReceivedEventArgs>(Web_MessageReceived);
            web.Closed += Web_Closed;
            web.Open();
        }

        /// <summary>
        /// False until the first message after opening has arrived; Web_Closed resets it, so each
        /// new session drops its first message again.
        /// </summary>
        private bool bStart = false;
        private void Web_Closed(object sender, EventArgs e)
        {
            Trace.WriteLine("Web_Closed");
            this.bStart = false;
            this.tranlateTextStatus(eTranlateTextStatus.Finished);
        }

        /// <summary>
        /// The first message only sets bStart, and every later message raises the Tranlating status
        /// before its raw text is passed on unparsed.
        /// </summary>
        private void Web_MessageReceived(object sender, WebSocket4Net.MessageReceivedEventArgs e)
        {
            if (this.bStart)
            {
                this.tranlateTextStatus(eTranlateTextStatus.Tranlating);
                this.tranlateTextResult(e.Message);
            }
            this.bStart = true;
        }

        private void Web_Opened(object sender, EventArgs e)
        {
            Trace.WriteLine("Web_Opened");
            this.tranlateTextStatus(eTranlateTextStatus.Opened);
        }

        /// <summary>
        /// Produces the form used for signing, e.g. "a b*" becomes "a+b*" from UrlEncode, then
        /// "a%20b%2A"; an encoded tilde "%7E" is turned back into "~".
        /// </summary>
        private string PercentEncode(string value)
        {
            return UpperCaseUrlEncode(value).Replace("+", "%20").Replace("*", "%2A").Replace("%7E", "~");
        }

        /// <summary>
        /// Uppercases the two hex digits after each '%', e.g. "%2f" becomes "%2F"; the loop stops
        /// two short of the end so i + 2 stays in bounds.
        /// </summary>
        private static string UpperCaseUrlEncode(string s)
        {
            char[] temp = WebUtility.UrlEncode(s).ToCharArray();
            for (int i = 0; i < temp.Length - 2; i++)
            {
                if (temp[i] == '%')
                {
                    temp[i + 1] = char.ToUpper(temp[i + 1]);
                    temp[i + 2] = char.ToUpper(temp[i + 2]);
                }
            }
            return new string(temp);
        }

        // ”SecretKey“ 签名方法中 对参数进行加密处理
        public static string ToHMacSha1(string EncryptText, string EncryptKey)
        {

            // Stays empty when any step below throws, and the empty string is what the caller gets
            // back.
            string hashHMACSHA1Text = "";
            try
            {
                HMACSHA1 myHMACSHA1 = new HMACSHA1();
                //初始化加密key
                myHMACSHA1.Key = Encoding.UTF8.GetBytes(EncryptKey);
                //加密text
                Byte[] HMACSHA1Text = Encoding.UTF8.GetBytes(EncryptText);
                // A SHA-1 digest is 20 bytes, so the Base64 text is always 28 characters ending in
                // one '='.
                hashHMACSHA1Text = Convert.ToBase64String(myHMACSHA1.ComputeHash(HMACSHA1Text));
            }
            catch (Exception ex)
            {
            }
            return hashHMACSHA1Text;
        }

        public static string GetTimeStamp()
        {
            // Convert.ToInt64 rounds the fractional seconds to the nearest whole value instead of
            // truncating them.
            return Convert.ToInt64((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, 0)).TotalSeconds).ToString();
        }

        /// <summary>
        /// Builds the character set as custom text followed by digits, lowercase, uppercase and
        /// special characters in that order, then picks each character on its own; an empty set
        /// makes random.Next throw, and a length of 0 returns null.
        /// </summary>
        public static string GetRandomString(int length, bool useNum, bool useLow, bool useUpp, bool useSpe, string custom)
        {
            //变长字符集  
            const string letterUpp = "ABCDEFGHIJKLMNOPQRSTUVWXYZ";
            const string letterLow = "abcdefghijklmnopqrstuvwxyz";
            const string number = "0123456789";
            const string special = @"!""#$%&'()*+,-./:;<=>?@[\]^_`{|}~";
            //随机数种子  
            byte[] rndBytes = new byte[4];
            // Seeds from four cryptographic random bytes, so instances created in quick succession
            // do not share a seed.
            new RNGCryptoServiceProvider().GetBytes(rndBytes);
            Random random = new Random(BitConverter.ToInt32(rndBytes, 0));


            //获取字符集  
            string baseChar = custom;//选择的自定义字符
            if (useNum) baseChar += number;//选择的数字
            if (useLow) baseChar += letterLow;//选择的小写字母
            if (useUpp) baseChar += letterUpp;//选择的大写字母
            if (useSpe) baseChar += special;//选择的特殊字符

            //生成字符串  
            string tempStr = null;
            for (int i = 0; i < length; i++)
            {
                tempStr += baseChar.Substring(random.Next(0, baseChar.Length - 1), 1);
            }
            return tempStr;

        }

        /// <summary>
        /// Returns at once; the whole file is sent on a new thread, and any exception from opening
        /// or reading the file is raised on that thread.
        /// </summary>
        public void TranslateText(string filePath)
        {
            Thread thread = new Thread(delegate ()
            {
                int nMaxLen = 1280;

                FileStream fileStream = File.Open(filePath, FileMode.Open);
                int nLen = nMaxLen;
                int nCurr = 0;
                // Ceiling of length / 1280, e.g. 3000 bytes gives 2 + 1 = 3 chunks of 1280, 1280
                // and 440 bytes.
                int nCount = (int)(fileStream.Length / nMaxLen + (fileStream.Length % nMaxLen == 0 ? 0 : 1));
                for (int i = 0; i < nCount; i++)
                {
                    nCurr = i * nMaxLen;
                    // Every chunk is full except the last, which takes whatever remains.
                    if (fileStream.Length - nCurr > nMaxLen)
                        nLen = nMaxLen;
                    else
                        nLen = (int)fileStream.Length - nCurr;
                    byte[] bytes = new byte[nLen];
                    fileStream.Read(bytes, 0, nLen);
                    web.Send(bytes, 0, nLen);
                }
                fileStream.Close();

                // A text frame is sent only after the last binary chunk, marking the end of the
                // audio.
                web.Send("{\"type\": \"end\"}");
            });
            thread.Start();
        }

    }
}
