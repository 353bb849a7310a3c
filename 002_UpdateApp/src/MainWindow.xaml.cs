/*
 * Runs an unattended update. The window shows the current and latest versions from App, then
 * downloads the package at App.downLoadFilePath into a Download folder under the working
 * directory. It extracts the package there, copies each extracted file over the matching path in
 * the working directory, launches ElriRia.exe and ends the process. The work runs off the UI
 * thread and reports progress by queuing value changes to the ring control through its dispatcher.
 * A failure in any step stops the sequence and shows a message box instead of launching.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace UpdateApp
{
    public partial class MainWindow : Window
    {
        DispatcherTimer m_Timer1 = new DispatcherTimer();
        /// <summary>
        /// This is a background thread, so it does not keep the process alive. It only starts the
        /// task that does the work.
        /// </summary>
        Thread thDownLoad;
        public MainWindow()
        {
            InitializeComponent();
            // A Chinese UI culture gets Chinese labels, and every other culture gets English.
            if (Thread.CurrentThread.CurrentUICulture.Name.ToLower() == "zh-cn")
            {
                this.curVersion.Text = "当前版本：";
                this.newVersion.Text = "最新版本：";
                this.tbMessage.Text = "正在升级...";
            }
            else
            {
                this.curVersion.Text = "Current Version:";
                this.newVersion.Text = "Latest Version:";
                this.tbMessage.Text = "Upgrading...";
            }
            this.tb_version.Text = App.version;
            this.tb_newversion.Text = App.newVersion;
            circleProgressBar.CurrentValue1 = 0;
            thDownLoad = new Thread(DownLoad);
            thDownLoad.IsBackground = true;
            thDownLoad.Start();
        }

        private void M_Timer1_Tick(object sender, EventArgs e)
        {

        }

        private void DownLoad()
        {
            // The whole update runs in this task, and an exception from any step lands in the
            // catch at its end.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // With no package path nothing happens and the window stays open.
                    if (!string.IsNullOrEmpty(App.downLoadFilePath))
                    {
                        //输出存放位置
                        var outPath = Environment.CurrentDirectory + @"\Download";
                        Directory.CreateDirectory(outPath);
                        //是否存在文件
                        var fileName = Path.GetFileName(App.downLoadFilePath);
                        outPath = outPath + "\\" + fileName;
                        // The download appends to the file, so a copy left from an earlier run
                        // must go first or the new bytes would follow it.
                        if (File.Exists(outPath))
                        {
                            File.Delete(outPath);
                        }
                        // Progress goes through BeginInvoke because the ring belongs to the UI
                        // thread. All updates share Background priority, so they apply in the
                        // order they were queued.
                        circleProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            circleProgressBar.CurrentValue1 = 0.1;
                        }));
                        //下载文件
                        if (!this.HttpDownload(App.downLoadFilePath, outPath))
                        {
                            throw new WebException((Thread.CurrentThread.CurrentUICulture.Name.ToLower() == "zh-cn" ? "下载失败：" : "Download failed: ") + App.downLoadFilePath);
                        }
                        circleProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            circleProgressBar.CurrentValue1 = 0.2;
                        }));
                        // This is the same folder as outPath before the file name was added, with
                        // no trailing separator, which the relative paths below rely on.
                        string downloadPath = Environment.CurrentDirectory + @"\Download";
                        //解压文件到具体位置
                        var fileArr = UnZip(outPath, downloadPath);
                        File.Delete(outPath);
                        circleProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            circleProgressBar.CurrentValue1 = 0.3;
                        }));
                        Thread.Sleep(100);
                        //拷贝文件到程序目录
                        double step = Math.Round(0.7 / (fileArr.Count - 1), 2);
                        Exception copyError = null;
                        for (int i = 0; i < fileArr.Count; i++)
                        {
                            try
                            {
                                // Cuts off the Download prefix and keeps the leading separator.
                                // Download\lib\a.dll becomes \lib\a.dll and is copied to lib\a.dll
                                // under the working directory, overwriting any existing file.
                                string fileToDown = fileArr[i].Substring(downloadPath.Length);
                                Directory.CreateDirectory(Path.GetDirectoryName(Environment.CurrentDirectory + fileToDown));
                                File.Copy(fileArr[i], Environment.CurrentDirectory + fileToDown, true);
                                File.Delete(fileArr[i]);
                            }
                            catch (Exception ex) { copyError = copyError ?? ex; }
                            circleProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                            {
                                // The += reads the value when the queued action runs on the UI
                                // thread, so the increments add up in order.
                                circleProgressBar.CurrentValue1 += step;
                            }));
                            Thread.Sleep(50);//for test
                        }
                        //有文件未能更新时报错，不启动程序
                        if (copyError != null)
                        {
                            throw copyError;
                        }
                        circleProgressBar.Dispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                        {
                            circleProgressBar.CurrentValue1 = 1;
                        }));
                        // Starts the updated program and ends this process at once.
                        Process.Start(Environment.CurrentDirectory + "\\ElriRia.exe");
                        Environment.Exit(0);
                    }
                }
                catch (Exception e)
                {
                    // Shows the message from whichever step failed: download, extraction or
                    // copying.
                    MessageBox.Show(e.Message, "ElriRia");
                }
            });
        }


        #region Http下载文件
        /// <summary>
        /// Streams the response to path in 1 KB chunks until Read returns 0. It returns true on
        /// success and false on any exception, and closes the file in both cases.
        /// </summary>
        public bool HttpDownload(string url, string path)
        {
            FileStream outStream = null;
            try
            {
                // 设置参数
                outStream = new FileStream(path, FileMode.Append, FileAccess.Write, FileShare.ReadWrite);
                HttpWebRequest request = WebRequest.Create(url) as HttpWebRequest;
                HttpWebResponse response = request.GetResponse() as HttpWebResponse;
                Stream responseStream = response.GetResponseStream();
                byte[] bArr = new byte[1024];
                int size = responseStream.Read(bArr, 0, bArr.Length);
                while (size > 0)
                {
                    outStream.Write(bArr, 0, size);
                    size = responseStream.Read(bArr, 0, bArr.Length);
                }
                outStream.Close();
                responseStream.Close();
                return true;
            }
            catch (Exception)
            {
                outStream?.Close();
                return false;
            }
        }
        #endregion

        #region 解压
        /// <summary>
        /// Extracts every file entry of the zip under unzippath. It returns their full target paths
        /// in archive order, which DownLoad then copies and deletes.
        /// </summary>
        public List<string> UnZip(string zipfilepath, string unzippath)
        {
            List<string> fileArr = new List<string>();
            // Makes sure the path ends in a backslash so entry names can be appended directly.
            if (!unzippath.EndsWith(@"\") && !unzippath.EndsWith(@":\"))
            {
                unzippath += @"\";
            }
            using (ZipInputStream zip = new ZipInputStream(File.OpenRead(zipfilepath)))
            {
                ZipEntry theEntry;
                while ((theEntry = zip.GetNextEntry()) != null)
                {
                    // Because of the trailing backslash, GetDirectoryName yields the target folder
                    // itself.
                    string directorZipName = Path.GetDirectoryName(unzippath); //解压到指定目录
                    string fileName = Path.GetFileName(theEntry.Name);         //获取文件名
                    if (!string.IsNullOrEmpty(directorZipName)) Directory.CreateDirectory(directorZipName);

                    // Skips directory entries, which have an empty file name, and entries reported
                    // with zero compressed size.
                    if (fileName != String.Empty && theEntry.CompressedSize != 0)
                    {
                        // An entry such as ..\x.dll that resolves outside the target folder is
                        // skipped rather than written.
                        if (!IsInsideFolder(unzippath, unzippath + theEntry.Name))
                        {
                            continue;
                        }
                        directorZipName = Path.GetDirectoryName(unzippath + theEntry.Name);
                        Directory.CreateDirectory(directorZipName);           //循环生成父级文件夹
                        fileArr.Add(unzippath + theEntry.Name);
                        using (FileStream streamWriter = File.Create(unzippath + theEntry.Name))  //生成文件到指定位置
                        {
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                // ZipInputStream reads only the current entry and returns 0 at its
                                // end.
                                size = zip.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            streamWriter.Close();
                        }
                    }
                }
                zip.Close();
                GC.Collect();
            }
            return fileArr;
        }

        /// <summary>
        /// Resolves both paths and checks the prefix with a trailing separator, so C:\a\Download2\x
        /// does not count as inside C:\a\Download. The comparison ignores case.
        /// </summary>
        private static bool IsInsideFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            return Path.GetFullPath(path).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        private void Border_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user move the window by dragging this border.
            this.DragMove();
        }
    }
}
