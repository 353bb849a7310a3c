// The HTTP listener of the stand-ins: each request goes to the handlers in turn until one takes it.
// A handler for another outside host (e.g. a speech-recognition WebSocket) is added in its own file
// and registered in Handlers.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace ServiceStub
{
    public class StandInServer
    {
        /// <summary>
        /// Returns true when it answered the request.
        /// </summary>
        public readonly List<Func<HttpListenerContext, bool>> Handlers = new List<Func<HttpListenerContext, bool>>();

        private readonly HttpListener listener = new HttpListener();

        public StandInServer(string prefix)
        {
            listener.Prefixes.Add(prefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext ctx;
                    try { ctx = listener.GetContext(); }
                    catch (Exception) { break; }
                    ThreadPool.QueueUserWorkItem(o => Serve(ctx));
                }
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                foreach (var handler in Handlers)
                    if (handler(ctx))
                        return;
                WriteJson(ctx, 404, new { code = "404", message = "not found", error = "not found" });
            }
            catch (Exception ex)
            {
                Console.WriteLine("{0} {1}: {2}", ctx.Request.HttpMethod, ctx.Request.Url, ex);
                try { WriteJson(ctx, 500, new { code = "500", message = ex.Message, error = ex.Message }); } catch (Exception) { }
            }
        }

        #region helpers for handlers

        public static JObject ReadJson(HttpListenerContext ctx)
        {
            using (var reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
            {
                string text = reader.ReadToEnd();
                return string.IsNullOrWhiteSpace(text) ? new JObject() : JObject.Parse(text);
            }
        }

        public static void WriteJson(HttpListenerContext ctx, int status, object body)
        {
            Write(ctx, status, "application/json; charset=utf-8", Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body)));
        }

        public static void Write(HttpListenerContext ctx, int status, string contentType, byte[] bytes)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.OutputStream.Close();
        }

        /// <summary>
        /// scheme://host:port of the request, for URLs the answers carry.
        /// </summary>
        public static string BaseUrl(HttpListenerContext ctx)
        {
            return ctx.Request.Url.GetLeftPart(UriPartial.Authority);
        }

        /// <summary>
        /// multipart/form-data: fields as text, files as (file name, bytes).
        /// </summary>
        public static void ReadMultipart(HttpListenerContext ctx, Dictionary<string, string> fields, Dictionary<string, KeyValuePair<string, byte[]>> files)
        {
            string type = ctx.Request.ContentType ?? "";
            int b = type.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
            if (b < 0)
                return;
            byte[] boundary = Encoding.ASCII.GetBytes("--" + type.Substring(b + 9).Trim('"'));
            byte[] body;
            using (var ms = new MemoryStream())
            {
                ctx.Request.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            int pos = IndexOf(body, boundary, 0);
            while (pos >= 0)
            {
                int start = pos + boundary.Length + 2;
                int next = IndexOf(body, boundary, start);
                if (next < 0 || start >= body.Length)
                    break;
                int headerEnd = IndexOf(body, Encoding.ASCII.GetBytes("\r\n\r\n"), start);
                string headers = Encoding.UTF8.GetString(body, start, headerEnd - start);
                byte[] content = new byte[next - 2 - (headerEnd + 4)];
                Array.Copy(body, headerEnd + 4, content, 0, content.Length);
                string name = Attribute(headers, "name");
                string fileName = Attribute(headers, "filename");
                if (fileName != null)
                    files[name] = new KeyValuePair<string, byte[]>(fileName, content);
                else if (name != null)
                    fields[name] = Encoding.UTF8.GetString(content);
                pos = next;
            }
        }

        private static string Attribute(string headers, string key)
        {
            var m = System.Text.RegularExpressions.Regex.Match(headers, "[; ]" + key + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        private static int IndexOf(byte[] data, byte[] pattern, int from)
        {
            for (int i = from; i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j]) j++;
                if (j == pattern.Length)
                    return i;
            }
            return -1;
        }

        #endregion
    }
}
