/*
 * Opens the .asgx package named by App.inPutFilePath for viewing, all from the constructor. It
 * copies the package to a .zip in %TEMP%\elriria, unzips it with the shared zipPassword into a
 * folder named after the package, and lists each extracted file as a RecordFileInfo. The package
 * name becomes the title, and the temporary zip is deleted while the extracted folder stays in
 * dirPath.
 */
using CymeTia.Helper;
using CymeTia.Model;
using GalaSoft.MvvmLight;
using System.Web;
using System.Collections.Generic;
using System.IO;

namespace CymeTia.ViewModel
{
    public class ShowRecordViewModel : ViewModelBase
    {
        /// <summary>
        /// Folder holding the extracted files; it remains after loading so the listed paths stay
        /// valid.
        /// </summary>
        public string dirPath = string.Empty;
        private string title = string.Empty;
        private List<RecordFileInfo> fileInfoList = new List<RecordFileInfo>();
        private string zipPassword = Common.APSla.CoolMainContent.zipPassword;
        public ShowRecordViewModel()
        {
            InitData();
        }

        public void InitData()
        {
            string tempPath = System.IO.Path.GetTempPath() + "elriria\\";
            if (!Directory.Exists(tempPath))
            {
                Directory.CreateDirectory(tempPath);
            }
            string sourceFile = App.inPutFilePath;
            string fileName = Path.GetFileNameWithoutExtension(sourceFile);
            string tempFileName = tempPath + fileName + ".zip";
            // Copy without overwrite throws if a zip of the same name is still in the temp folder.
            File.Copy(sourceFile, tempFileName);

            this.dirPath = tempPath + fileName;
            ZipHelper.UnZip(tempFileName, this.dirPath, this.zipPassword);

            DirectoryInfo folder = new DirectoryInfo(this.dirPath);
            FileInfo[] files = folder.GetFiles();
            int index = 1;
            foreach (FileInfo file in files)
            {
                RecordFileInfo info = new RecordFileInfo();
                // Position text such as "1/3" for the first of three files, in GetFiles order.
                info.index = string.Format("{0}/{1}", index++, files.Length);
                info.bSelected = false;
                info.filePath = file.FullName;
                info.title = fileName;
                this.FileInfoList.Add(info);
            }

            this.Title = fileName;

            File.Delete(tempFileName);


        }

        public string Title
        {
            get { return title; }
            set
            {
                title = value;
                this.RaisePropertyChanged("Title");
            }
        }
        public List<RecordFileInfo> FileInfoList
        {
            get { return fileInfoList; }
            set
            {
                fileInfoList = value;
                this.RaisePropertyChanged("FileInfoList");
            }
        }
        
    }
}
