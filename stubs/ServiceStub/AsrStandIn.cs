// Stand-in for the speech-recognition service (asr.cloud.tencent.com: real-time recognition over a
// WebSocket at /asr/v2/<appid>) that TencentASRHelper talks to. It checks the request's signature
// (HMAC-SHA1 of the URL without scheme, keyed with the secret key it is given) and refuses a wrong
// one, a timestamp more than five minutes off the current UTC time and an expiry that has passed,
// answers the opening handshake, then reads the 16 kHz 16-bit mono PCM it is sent: each
// stretch of sound between pauses is one sentence (slice_type 0 when it starts, 2 when it ends),
// its times computed from the samples. No real recognition is to be had here, so a sentence's text
// is plain. On {"type": "end"} it sends the final message and closes.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace ServiceStub
{
    public class AsrStandIn
    {
        private const string Host = "asr.cloud.tencent.com";
        // 样本绝对值超过它算有声；停顿超过 300 ms 断句；不足 100 ms 的声音不算一句
        private const int Loud = 500;
        private const int PauseSamples = 16000 * 300 / 1000;
        private const int MinSamples = 16000 * 100 / 1000;

        private readonly string secretKey;

        public AsrStandIn(string secretKey)
        {
            this.secretKey = secretKey;
        }

        public bool Handle(HttpListenerContext ctx)
        {
            if (!ctx.Request.Url.AbsolutePath.StartsWith("/asr/v2/"))
                return false;
            string raw = ctx.Request.RawUrl;
            int s = raw.IndexOf("&signature=");
            using (HMACSHA1 hmac = new HMACSHA1(Encoding.UTF8.GetBytes(secretKey)))
            {
                if (s < 0 || Uri.UnescapeDataString(raw.Substring(s + 11)) != Convert.ToBase64String(hmac.ComputeHash(Encoding.UTF8.GetBytes(Host + raw.Substring(0, s)))))
                {
                    StandInServer.WriteJson(ctx, 403, new { code = 4002, message = "signature check failed" });
                    return true;
                }
            }
            long now = DateTimeOffset.UtcNow.ToUnixTimeSeconds(), timestamp, expired;
            if (!long.TryParse(ctx.Request.QueryString["timestamp"], out timestamp) || !long.TryParse(ctx.Request.QueryString["expired"], out expired)
                || Math.Abs(timestamp - now) > 300 || expired <= now)
            {
                StandInServer.WriteJson(ctx, 403, new { code = 4002, message = "signature expired" });
                return true;
            }
            string voiceId = ctx.Request.QueryString["voice_id"];
            if (ctx.Request.IsWebSocketRequest)
                Recognize(new ListenerSocket(ctx.AcceptWebSocketAsync(null).Result.WebSocket), voiceId);
            else
                Recognize(new RawSocket(ctx), voiceId);
            return true;
        }

        private static void Recognize(Socket ws, string voiceId)
        {
            ws.Send(new { code = 0, message = "success", voice_id = voiceId });
            long n = 0, start = 0, last = 0;
            bool speaking = false;
            int index = 0;
            while (true)
            {
                byte[] data;
                int opcode = ws.Receive(out data);
                if (opcode == 2)
                {
                    // 16 位小端样本
                    for (int i = 0; i + 1 < data.Length; i += 2, n++)
                    {
                        if (Math.Abs((int)BitConverter.ToInt16(data, i)) > Loud)
                        {
                            if (!speaking)
                            {
                                speaking = true;
                                start = n;
                                // A sentence's start is reported with slice_type 0 and its end
                                // with slice_type 2. Unlike the real service, which also sends
                                // slice_type 1 messages with interim text while a sentence
                                // continues, no in-between messages are sent here.
                                ws.Send(Result(voiceId, 0, index, start, n, ""));
                            }
                            last = n;
                        }
                        else if (speaking && n - last > PauseSamples)
                        {
                            speaking = false;
                            if (last + 1 - start >= MinSamples)
                                ws.Send(Result(voiceId, 2, index++, start, last + 1, null));
                        }
                    }
                }
                else if (opcode == 1 && (string)JObject.Parse(Encoding.UTF8.GetString(data))["type"] == "end")
                {
                    if (speaking && last + 1 - start >= MinSamples)
                        ws.Send(Result(voiceId, 2, index++, start, last + 1, null));
                    ws.Send(new { code = 0, message = "success", voice_id = voiceId, message_id = voiceId + "_final", final = 1 });
                    ws.Close();
                    return;
                }
                else if (opcode == 8)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// 结果消息：时间为毫秒（16 个样本 1 毫秒）；一句结束时的文字为“第 N 句”
        /// </summary>
        private static object Result(string voiceId, int sliceType, int index, long start, long end, string text)
        {
            return new
            {
                code = 0,
                message = "success",
                voice_id = voiceId,
                message_id = voiceId + "_" + index + "_" + sliceType,
                result = new { slice_type = sliceType, index, start_time = start / 16, end_time = end / 16, voice_text_str = text ?? string.Format("第{0}句话。", index + 1), word_size = 0, word_list = new string[0] },
                final = 0
            };
        }

        #region WebSocket
        /// <summary>
        /// Receive 返回整条消息的 opcode（1 文本，2 二进制，8 关闭）
        /// </summary>
        private abstract class Socket
        {
            public abstract int Receive(out byte[] data);
            protected abstract void SendText(byte[] bytes);
            public abstract void Close();

            public void Send(object message)
            {
                SendText(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(message)));
            }
        }

        /// <summary>
        /// HttpListener 做得了 WebSocket 时（Windows）
        /// </summary>
        private class ListenerSocket : Socket
        {
            private readonly WebSocket ws;
            public ListenerSocket(WebSocket ws) { this.ws = ws; }

            public override int Receive(out byte[] data)
            {
                MemoryStream ms = new MemoryStream();
                byte[] buffer = new byte[16384];
                WebSocketReceiveResult r;
                do
                {
                    r = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
                    ms.Write(buffer, 0, r.Count);
                } while (!r.EndOfMessage);
                data = ms.ToArray();
                return r.MessageType == WebSocketMessageType.Text ? 1 : r.MessageType == WebSocketMessageType.Binary ? 2 : 8;
            }

            protected override void SendText(byte[] bytes)
            {
                ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }

            public override void Close()
            {
                ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "end", CancellationToken.None).Wait();
            }
        }

        /// <summary>
        /// Mono 的 HttpListener 不做 WebSocket：在它的连接上自己握手和收发帧（RFC 6455）
        /// </summary>
        private class RawSocket : Socket
        {
            private readonly Stream stream;

            public RawSocket(HttpListenerContext ctx)
            {
                object connection = ctx.GetType().GetProperty("Connection", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(ctx);
                stream = (Stream)connection.GetType().GetField("stream", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connection);
                string accept;
                using (SHA1 sha1 = SHA1.Create())
                    accept = Convert.ToBase64String(sha1.ComputeHash(Encoding.ASCII.GetBytes(ctx.Request.Headers["Sec-WebSocket-Key"] + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
                stream.Write(head, 0, head.Length);
            }

            public override int Receive(out byte[] data)
            {
                MemoryStream ms = new MemoryStream();
                int opcode = 0;
                while (true)
                {
                    byte[] h = Read(2);
                    long len = h[1] & 0x7F;
                    if (len == 126)
                        len = (Read(1)[0] << 8) | Read(1)[0];
                    else if (len == 127)
                    {
                        len = 0;
                        foreach (byte b in Read(8))
                            len = (len << 8) | b;
                    }
                    // 客户端发来的帧都带掩码
                    byte[] mask = (h[1] & 0x80) != 0 ? Read(4) : new byte[4];
                    byte[] payload = Read((int)len);
                    for (int i = 0; i < payload.Length; i++)
                        payload[i] ^= mask[i % 4];
                    if ((h[0] & 0x0F) == 9)
                    {
                        Write(10, payload);
                        continue;
                    }
                    if ((h[0] & 0x0F) != 0)
                        opcode = h[0] & 0x0F;
                    ms.Write(payload, 0, payload.Length);
                    if ((h[0] & 0x80) != 0)
                        break;
                }
                data = ms.ToArray();
                return opcode;
            }

            protected override void SendText(byte[] bytes)
            {
                Write(1, bytes);
            }

            public override void Close()
            {
                Write(8, new byte[] { 0x03, 0xE8 });
                stream.Close();
            }

            private void Write(int opcode, byte[] payload)
            {
                MemoryStream ms = new MemoryStream();
                ms.WriteByte((byte)(0x80 | opcode));
                if (payload.Length < 126)
                    ms.WriteByte((byte)payload.Length);
                else
                {
                    ms.WriteByte(126);
                    ms.WriteByte((byte)(payload.Length >> 8));
                    ms.WriteByte((byte)payload.Length);
                }
                ms.Write(payload, 0, payload.Length);
                lock (stream)
                    stream.Write(ms.ToArray(), 0, (int)ms.Length);
            }

            private byte[] Read(int count)
            {
                byte[] buffer = new byte[count];
                for (int got = 0, r; got < count; got += r)
                    if ((r = stream.Read(buffer, got, count - got)) <= 0)
                        throw new EndOfStreamException();
                return buffer;
            }
        }
        #endregion
    }
}
