using CymeTia.Model.Entity.Request;
using CymeTia.Model.Entity.Request.Report;
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Configuration;
using System.Threading;

namespace CymeTia.Helper
{
    /// <summary>
    /// 服务接口请求：请求对象以 JSON 发送（带 access_token 的放在 Authorization 头），返回响应正文；
    /// 网络不通时返回空串，调用者反序列化得到 null
    /// </summary>
    public class HttpHelper
    {
        /// <summary>
        /// 功能使用上报的功能类型
        /// </summary>
        public enum FunctionType
        {
            BlackScreen,
            DigitalLaser,
            Magnifier,
            Marking,
            Spotlight
        }

        private static HttpHelper instance;
        private static readonly object locker = new object();

        private HttpHelper()
        {
        }

        public static HttpHelper GetInstance()
        {
            lock (locker)
            {
                if (instance == null)
                    instance = new HttpHelper();
                return instance;
            }
        }

        /// <summary>
        /// App.config 的 StandInHost 有值时，把 url 的协议和主机换成它（ws/wss 地址换成 ws://主机）；为空时原样返回
        /// </summary>
        public static string StandInUrl(string url)
        {
            string host = ConfigurationManager.AppSettings["StandInHost"];
            Uri uri;
            if (string.IsNullOrEmpty(host) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || !(uri.Scheme.StartsWith("http") || uri.Scheme.StartsWith("ws")))
                return url;
            if (uri.Scheme.StartsWith("ws"))
                host = "ws" + host.Substring(host.IndexOf(':'));
            return host.TrimEnd('/') + uri.PathAndQuery + uri.Fragment;
        }

        #region 基础请求

        private string Send(string url, Method method, string access_token, object body)
        {
            RestClient client = new RestClient(StandInUrl(url));
            RestRequest request = new RestRequest(method);
            if (!string.IsNullOrEmpty(access_token))
                request.AddHeader("Authorization", "Bearer " + access_token);
            if (body != null)
                request.AddParameter("application/json", JsonConvert.SerializeObject(body), ParameterType.RequestBody);
            return Execute(client, request);
        }

        private string Upload(string url, string access_token, string filePath, string device_id, string name, string value)
        {
            RestClient client = new RestClient(StandInUrl(url));
            RestRequest request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", "Bearer " + access_token);
            request.AlwaysMultipartFormData = true;
            request.AddParameter("device_id", device_id ?? string.Empty);
            request.AddParameter(name, value ?? string.Empty);
            request.AddFile("image", filePath);
            return Execute(client, request);
        }

        private string Execute(RestClient client, RestRequest request)
        {
            IRestResponse response = client.Execute(request);
            if (response.ResponseStatus != ResponseStatus.Completed)
            {
                LogHelper.Info(typeof(HttpHelper), client.BaseUrl + " " + response.ErrorMessage);
                return string.Empty;
            }
            return response.Content;
        }

        #endregion

        #region 账号

        public string GetPhoneCaptcha(string url, GetPhoneCaptchaRequest req)
        {
            return Send(url, Method.POST, null, req);
        }

        public string PhoneCaptchaLogin(string url, ValidatePhoneCaptchaRequest req)
        {
            return Send(url, Method.POST, null, req);
        }

        public string PasswordLogin(string url, LoginRequest req)
        {
            return Send(url, Method.POST, null, req);
        }

        public string BingPhoneWechat(string url, BingPhoneRequest req)
        {
            return Send(url, Method.POST, null, req);
        }

        public string ResetPhoneConfirm(string url, ResetPasswordRequest req)
        {
            return Send(url, Method.POST, null, req);
        }

        public string ModifyPassword(string url, string access_token, ModifyPasswordRequest req)
        {
            return Send(url, Method.POST, access_token, req);
        }

        public string ResetUserInfo(string url, string access_token, ResetUserInfoRequest req)
        {
            return Send(url, Method.POST, access_token, req);
        }

        public string BingDevice(string url, string access_token, BingDeviceRequest req)
        {
            return Send(url, Method.POST, access_token, req);
        }

        public string SubmitBug(string url, string access_token, SubmitBugRequest req)
        {
            return Send(url, Method.POST, access_token, req);
        }

        /// <summary>
        /// 检查新版本，返回 NewVersionResponse 的 JSON
        /// </summary>
        public string GetNewVersion(string url, NewVersionRequest req)
        {
            return Send(url, Method.POST, null, req);
        }

        #endregion

        #region 会议记录

        /// <summary>
        /// 会议列表（GetServerRecordFolderResponse）
        /// </summary>
        public string GetRecordFile(string url, string access_token)
        {
            return Send(url, Method.GET, access_token, null);
        }

        /// <summary>
        /// 会议的文件列表（GetRecordFilesResponse）
        /// </summary>
        public string GetUserFolder(string url, string access_token)
        {
            return Send(url, Method.GET, access_token, null);
        }

        public string RenameRecord(string url, string access_token, RenameRecordRequest req)
        {
            return Send(url, Method.PUT, access_token, req);
        }

        public string DeleteRecord(string url, string access_token)
        {
            return Send(url, Method.DELETE, access_token, null);
        }

        public string DeleteFile(string url, string access_token)
        {
            return Send(url, Method.DELETE, access_token, null);
        }

        /// <summary>
        /// 上传会议的第一张图片，服务端新建会议并返回 meeting_id（ImageInfoResponse）
        /// </summary>
        public string UploadFirstImage(string url, string access_token, string filePath, string deviceSn, string meetingName)
        {
            return Upload(url, access_token, filePath, deviceSn, "meeting_name", meetingName);
        }

        /// <summary>
        /// 向已有会议上传图片（ImageInfoResponse）
        /// </summary>
        public string UploadMeettingImage(string url, string access_token, string filePath, string deviceSn, string meetingId)
        {
            return Upload(url, access_token, filePath, deviceSn, "meeting_id", meetingId);
        }

        public string SetMeetingPassword(string url, string access_token, string meetingId, string password)
        {
            return Send(url, Method.POST, access_token, new { meeting_id = meetingId, password = password });
        }

        public string CancelMeetingPassword(string url, string access_token, string meetingId)
        {
            return Send(url, Method.POST, access_token, new { meeting_id = meetingId });
        }

        #endregion

        #region 功能使用上报

        /// <summary>
        /// 上报一次功能使用（后台线程发送，不阻塞界面）
        /// </summary>
        public void ReportDeviceFunction(FunctionType type, string deviceSn, string deviceType)
        {
            FunctionInfoRequest req = new FunctionInfoRequest();
            req.click = 1;
            req.device_id = deviceSn;
            req.device_model = (deviceType ?? string.Empty).ToUpper();
            string url = "https://api.laser-device.example/device/report/" + type.ToString().ToLower();
            ThreadPool.QueueUserWorkItem(o => Send(url, Method.POST, null, req));
        }

        #endregion
    }
}
