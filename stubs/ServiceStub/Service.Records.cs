// Stand-in for the service's meeting records: meetings per user, image upload, files served back
// at their url, rename, delete (meeting or one file) and the share access code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace ServiceStub
{
    public partial class Service
    {
        private class Meeting
        {
            public string id, name, device_id, password;
            public Account owner;
            public DateTime created = DateTime.Now;
            public List<MeetingFile> files = new List<MeetingFile>();
        }

        private class MeetingFile
        {
            public string id, name;
            public byte[] bytes;
            public DateTime created = DateTime.Now;
        }

        private readonly Dictionary<string, Meeting> meetings = new Dictionary<string, Meeting>();

        private string UsedSpace(Account a)
        {
            long bytes = meetings.Values.Where(m => m.owner == a).SelectMany(m => m.files).Sum(f => (long)f.bytes.Length);
            return (bytes / 1024 / 1024) + "M";
        }

        private static long Unix(DateTime t)
        {
            return (long)(t.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        private bool HandleRecords(HttpListenerContext ctx, string method, string path)
        {
            if (method == "GET" && path.StartsWith("/files/"))
            {
                string id = path.Substring("/files/".Length);
                MeetingFile f = meetings.Values.SelectMany(m => m.files).FirstOrDefault(x => x.id == id);
                if (f == null)
                    return false;
                string ext = Path.GetExtension(f.name).ToLower();
                StandInServer.Write(ctx, 200, ext == ".png" ? "image/png" : ext == ".jpg" || ext == ".jpeg" ? "image/jpeg" : "application/octet-stream", f.bytes);
                return true;
            }
            bool folder = path == "/public/self-folder" || path.StartsWith("/public/self-folder/");
            bool files = path.StartsWith("/public/meeting-files/") || path.StartsWith("/public/meeting-file/");
            bool device = path == "/device/upload_image" || path == "/device/set_password" || path == "/device/cancel_password";
            if (!folder && !files && !(device && method == "POST"))
                return false;
            Account a = Auth(ctx);
            if (a == null)
                return true;
            string last = path.Substring(path.LastIndexOf('/') + 1);

            if (path == "/device/upload_image")
                Upload(ctx, a);
            else if (method == "GET" && path == "/public/self-folder")
                StandInServer.WriteJson(ctx, 200, new
                {
                    code = "200",
                    message = "ok",
                    data = meetings.Values.Where(m => m.owner == a).Select(m => new
                    {
                        id = m.id,
                        meeting_name = m.name,
                        author = a.nickname,
                        create_time = m.created.ToString("yyyy-MM-dd HH:mm:ss"),
                        created_at = m.created.ToString("yyyy-MM-dd HH:mm:ss"),
                        timestamp = Unix(m.created).ToString(),
                        size = "0",
                        show = m.password == null,
                        device = new { device_id = m.device_id, user_id = a.id, bind_user = a.id }
                    }).ToArray()
                });
            else if (method == "PUT" && path == "/public/self-folder")
            {
                var r = StandInServer.ReadJson(ctx);
                Meeting m = Own(ctx, a, r.Value<string>("meeting_id"));
                if (m == null) return true;
                if (string.IsNullOrEmpty(r.Value<string>("new_name"))) { Fail(ctx, 400, "name required"); return true; }
                m.name = r.Value<string>("new_name");
                Ok(ctx, "renamed");
            }
            else if (method == "DELETE" && path.StartsWith("/public/self-folder/"))
            {
                if (Own(ctx, a, last) == null) return true;
                meetings.Remove(last);
                Ok(ctx, "deleted");
            }
            else if (method == "GET" && path.StartsWith("/public/meeting-files/"))
            {
                Meeting m = Own(ctx, a, last);
                if (m == null) return true;
                string baseUrl = StandInServer.BaseUrl(ctx);
                StandInServer.WriteJson(ctx, 200, new
                {
                    code = "200",
                    message = "ok",
                    data = m.files.Select(f => new
                    {
                        id = f.id,
                        name = f.name,
                        size = f.bytes.Length.ToString(),
                        create_time = f.created.ToString("yyyy-MM-dd HH:mm:ss"),
                        timestamp = Unix(f.created).ToString(),
                        url = baseUrl + "/files/" + f.id
                    }).ToArray()
                });
            }
            else if (method == "DELETE" && path.StartsWith("/public/meeting-file/"))
            {
                Meeting m = meetings.Values.FirstOrDefault(x => x.owner == a && x.files.Any(f => f.id == last));
                if (m == null) { Fail(ctx, 404, "file not found"); return true; }
                m.files.RemoveAll(f => f.id == last);
                Ok(ctx, "deleted");
            }
            else if (path == "/device/set_password" || path == "/device/cancel_password")
            {
                var r = StandInServer.ReadJson(ctx);
                Meeting m = Own(ctx, a, r.Value<string>("meeting_id"));
                if (m == null) return true;
                string pw = path == "/device/set_password" ? r.Value<string>("password") : null;
                if (path == "/device/set_password" && string.IsNullOrEmpty(pw)) { Fail(ctx, 400, "password required"); return true; }
                m.password = pw;
                Ok(ctx, pw == null ? "access code cancelled" : "access code set");
            }
            else
                return false;
            return true;
        }

        /// <summary>The meeting id of account a, or null after answering 404.</summary>
        private Meeting Own(HttpListenerContext ctx, Account a, string id)
        {
            if (id != null && meetings.TryGetValue(id, out Meeting m) && m.owner == a)
                return m;
            Fail(ctx, 404, "meeting not found");
            return null;
        }

        /// <summary>
        /// multipart: image file, device_id, and meeting_name (first image: a new meeting) or
        /// meeting_id (an image added to it). Answers an ImageInfoResponse.
        /// </summary>
        private void Upload(HttpListenerContext ctx, Account a)
        {
            var fields = new Dictionary<string, string>();
            var upload = new Dictionary<string, KeyValuePair<string, byte[]>>();
            StandInServer.ReadMultipart(ctx, fields, upload);
            if (!upload.TryGetValue("image", out var image)) { Fail(ctx, 400, "image required"); return; }
            Meeting m;
            if (fields.TryGetValue("meeting_id", out string meetingId))
            {
                m = Own(ctx, a, meetingId);
                if (m == null) return;
            }
            else
            {
                m = new Meeting { id = (nextId++).ToString(), owner = a, name = fields.TryGetValue("meeting_name", out string name) ? name : "" };
                fields.TryGetValue("device_id", out m.device_id);
                meetings[m.id] = m;
            }
            MeetingFile f = new MeetingFile { id = (nextId++).ToString(), name = Path.GetFileName(image.Key), bytes = image.Value };
            m.files.Add(f);
            StandInServer.WriteJson(ctx, 200, new
            {
                code = "200",
                message = "ok",
                data = new { image = StandInServer.BaseUrl(ctx) + "/files/" + f.id, meeting_id = m.id, size = f.bytes.Length.ToString() }
            });
        }
    }
}
