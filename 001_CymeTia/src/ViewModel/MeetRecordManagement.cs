/*
 * Keeps the meeting records in memory and stores them as JSON in a db.json file under the
 * signed-in user's record folder. GetInstance hands out one shared instance, whose constructor
 * loads the file. AddMeetRecord and DeleteMeetRecord change the list and then rewrite the whole
 * file through SaveToDB. GetNewRecordNumber first moves the path and list to the current user,
 * then counts the saved records whose bOpen flag is false.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Model;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;

namespace CymeTia.ViewModel
{
    public class MeetRecordManagement
    {
        /// <summary>
        /// The path is fixed from the signed-in user when the instance is built; GetNewRecordNumber
        /// rebuilds it and, when the user has changed, re-reads the list, so later saves and reads
        /// use the rebuilt path and that user's list.
        /// </summary>
        private string dbPath = CoolMainContent.ElririaLoginUserRecordPath + @"\db.json";
        /// <summary>
        /// Created on the first GetInstance call and then reused.
        /// </summary>
        private static MeetRecordManagement _instance;
        private ObservableCollection<MeetRecordInfo> meetRecordInfoList = new ObservableCollection<MeetRecordInfo>();
        /// <summary>
        /// ReadDB puts a new collection here when the file holds text, so code holding an earlier
        /// reference keeps the old object.
        /// </summary>
        public ObservableCollection<MeetRecordInfo> MeetRecordInfoList
        {
            get
            {
                return meetRecordInfoList;
            }
            set
            {
                meetRecordInfoList = value;
            }
        }
        /// <summary>
        /// Loads dbPath at once. Because the constructor is public, extra instances can be built,
        /// and each one reads the file on its own.
        /// </summary>
        public MeetRecordManagement()
        {
            ReadDB();
        }

        public static MeetRecordManagement GetInstance()
        {
            if (_instance == null)
            {
                _instance = new MeetRecordManagement();
            }
            return _instance;
        }
        public void AddMeetRecord(MeetRecordInfo info)
        {
            // 添加记录到数据库中

            Application.Current.Dispatcher.Invoke(new System.Action(() =>
            {
                MeetRecordInfoList.Add(info);
                SaveToDB();
            }));

        }

        public void DeleteMeetRecord(MeetRecordInfo info)
        {
            for (int i = 0; i < MeetRecordInfoList.Count; i++)
            {
                // Records are matched by folderId rather than by reference, so a copy with the
                // same folderId removes the stored record.
                if (MeetRecordInfoList[i].folderId == info.folderId)
                {
                    MeetRecordInfoList.Remove(MeetRecordInfoList[i]);
                }
            }
            // 1.删除数据库中的记录
            // 2.删除文件夹中资料
            CommonFunction.DeleteDir(info.folderId);
            // Saving after the folder is deleted leaves a file that no longer lists the removed
            // record.
            SaveToDB();
        }

        public void SaveToDB()
        {
            // Deleting and then recreating the file rewrites it in full. An empty list is written
            // as "[]".
            if (File.Exists(dbPath))
            {
                File.Delete(dbPath);
            }
            string json = JsonConvert.SerializeObject(MeetRecordInfoList);
            // 存储记录到db.json文件中
            using (FileStream fs1 = File.Create(dbPath))
            {
                // GetBytes adds no byte-order mark even with the true flag, since only GetPreamble
                // yields one, so the file holds plain UTF-8 JSON.
                Byte[] bigBuffer = new UTF8Encoding(true).GetBytes(json);
                fs1.Write(bigBuffer, 0, bigBuffer.Length);
                fs1.Close();
            }
        }

        /// <summary>
        /// 统计未打开的记录数量
        /// </summary>
        /// <returns></returns>
        public string GetNewRecordNumber()
        {
            // Re-reading the login path lets the count follow whichever user is signed in now; the
            // in-memory list follows too, so it is never saved over another user's db.json.
            string userDbPath = CoolMainContent.ElririaLoginUserRecordPath + @"\db.json";
            if (userDbPath != dbPath)
            {
                dbPath = userDbPath;
                ReadDB();
            }
            List<MeetRecordInfo> tempCloudFolderList = new List<MeetRecordInfo>();
            // Reads the file rather than the in-memory list, so the count reflects the last save.
            if (File.Exists(dbPath))
            {
                FileStream appFile = new FileStream(dbPath, FileMode.Open);
                Byte[] readJsonData = new Byte[appFile.Length];
                appFile.Read(readJsonData, 0, readJsonData.Length);
                string readJsonString = System.Text.Encoding.UTF8.GetString(readJsonData);
                appFile.Close();
                if (!string.IsNullOrEmpty(readJsonString))
                {
                    tempCloudFolderList = (List<MeetRecordInfo>)JsonConvert.DeserializeObject(readJsonString, typeof(List<MeetRecordInfo>));
                }
                else
                {
                    // An empty file gives null here, which the check below counts as zero.
                    tempCloudFolderList = null;
                }
            }
            int max = 0;
            if (tempCloudFolderList != null)
            {
                for (int i = 0; i < tempCloudFolderList.Count; i++)
                {
                    if (!tempCloudFolderList[i].bOpen)
                    {
                        max++;
                    }
                }
            }

            // For example, three saved records with two of them unopened return "2". When none are
            // unopened, the result is an empty string rather than "0".
            if (max <= 0)
            {
                return string.Empty;
            }
            else
            {
                return max.ToString();
            }

        }

        /// <summary>
        /// 读取数据库
        /// </summary>
        public void ReadDB()
        {
            // Clearing first means a missing file leaves the list empty. The clear acts on the
            // current collection before it may be replaced below.
            MeetRecordInfoList.Clear();
            if (File.Exists(dbPath))
            {
                FileStream fileStream = new FileStream(dbPath, FileMode.Open);
                Byte[] fileByte = new Byte[fileStream.Length];
                fileStream.Read(fileByte, 0, fileByte.Length);
                string readString = System.Text.Encoding.UTF8.GetString(fileByte);
                fileStream.Close();
                if (!string.IsNullOrEmpty(readString))
                {
                    MeetRecordInfoList = (ObservableCollection<MeetRecordInfo>)JsonConvert.DeserializeObject(readString, typeof(ObservableCollection<MeetRecordInfo>));
                }
                else
                {
                    MeetRecordInfoList = new ObservableCollection<MeetRecordInfo>();
                }
            }
        }
    }

}
