/*
 * Drives a window that previews one meeting record held on the server. The view model passed to
 * the constructor supplies the file list shown in imageListbox, and meetInfo picks the record that
 * share, delete and download act on. Selecting a list item reads that file from disk into
 * imagePreview, and the arrow buttons scroll the list's inner ScrollViewer, found by searching the
 * visual tree. Deleting asks the view model to remove the record, drops it from the window's list
 * and resets the matching local entry in the MeetRecordManagement singleton. Downloading zips the
 * record's server folder in the temp path and copies the archive to the path the user picked.
 */
using CymeTia.Model;
using CymeTia.ViewModel;
using System.Windows;
using System.Windows.Input;
using CymeTia.View.Msg;
using CymeTia.Common;
using CymeTia.Helper;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using Microsoft.Win32;

namespace CymeTia.View.Http
{
    /// <summary>
    /// PreviewServerRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class PreviewServerRecordWindow : Window
    {
        #region 私有数据
        /// <summary>
        /// The view model handed in by the caller; it is also set as DataContext, so the XAML
        /// bindings and these handlers work on the same instance.
        /// </summary>
        private ServerRecordViewModel vm;
        /// <summary>
        /// The record this window acts on: its meetId keys the delete and the download folder, and
        /// its title fills the heading and the default download file name.
        /// </summary>
        private MeetRecordInfo meetInfo;
        #endregion

        /// <summary>
        /// Only builds the visual tree; vm and meetInfo stay null here, and the selection,
        /// select-all, share, delete and download handlers all read those fields.
        /// </summary>
        public PreviewServerRecordWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="vm">会议记录视图model</param>
        /// <param name="info">会议记录信息</param>
        public PreviewServerRecordWindow(ServerRecordViewModel vm, MeetRecordInfo info)
        {
            InitializeComponent();
            DataContext = vm;
            this.vm = vm;
            meetInfo = info;

            title.Text = info.title;
        }

        /// <summary>
        /// 关闭会议记录预览
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// 鼠标移到图片所在grid处时显示滑动按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_fileList_MouseEnter(object sender, MouseEventArgs e)
        {
            this.btn_left.Visibility = Visibility.Visible;
            this.btn_right.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 鼠标离开图片所在grid处时隐藏滑动显示按钮
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_fileList_MouseLeave(object sender, MouseEventArgs e)
        {
            this.btn_left.Visibility = Visibility.Hidden;
            this.btn_right.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// 图片文件列表选中项改变时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, for example after the items are
            // cleared; returning here keeps -1 from being used as a list index.
            if (this.imageListbox.SelectedIndex == -1)
            {
                return;
            }
            // The list box index is used directly as an index into vm.RecordFileInfoList, so this
            // relies on the box showing that list in the same order.
            string path = vm.RecordFileInfoList[this.imageListbox.SelectedIndex].filePath;
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // With OnLoad the whole image is decoded at EndInit, so the bitmap no longer needs the
            // stream once the using block ends, and the file itself is read in one go by
            // ReadAllBytes and not held open; Freeze then makes the bitmap read-only.
            image.CacheOption = BitmapCacheOption.OnLoad;
            using (Stream stream = new MemoryStream(File.ReadAllBytes(path)))
            {
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                stream.Close();
                stream.Dispose();
            }

            this.imagePreview.Source = image;
        }

 

        #region "文件及文本选中处理"

        /// <summary>
        /// 全选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_AllSelect_Checked(object sender, RoutedEventArgs e)
        {
            // Sets bSelected on every file entry; this flag is separate from the list box
            // selection, which stays unchanged.
            for (int i = 0; i < vm.RecordFileInfoList.Count; i++)
            {
                vm.RecordFileInfoList[i].bSelected = true;
            }
        }

        /// <summary>
        /// 全不选
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cb_AllSelect_Unchecked(object sender, RoutedEventArgs e)
        {
            for (int i = 0; i < vm.RecordFileInfoList.Count; i++)
            {
                vm.RecordFileInfoList[i].bSelected = false;
            }
        }

        #endregion

        #region "按钮点击事件处理"

        /// <summary>
        /// 分享
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_share_Click(object sender, RoutedEventArgs e)
        {
            ReQRCodeShareWindow window = new ReQRCodeShareWindow();
            window.Owner = this;
        
            window.InitData(meetInfo);
            window.ShowDialog();
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_delete_Click(object sender, RoutedEventArgs e)
        {
            // Only a true result from the confirmation box goes on to delete; any other result
            // leaves the window open.
            if (MyMessageBox.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_ConfirmDelete")) == true)
            {
                // DeleteRecord decides whether the local lists are touched; when it returns false
                // they stay as they are, but the window still closes below.
                if (vm.DeleteRecord(meetInfo.meetId))
                {
                    for (int i = 0; i < this.vm.MeetRecordInfoList.Count; i++)
                    {
                        if (vm.MeetRecordInfoList[i].meetId == meetInfo.meetId)
                        {
                            this.vm.MeetRecordInfoList.Remove(vm.MeetRecordInfoList[i]);
                            // For the matching record, each entry in the MeetRecordManagement
                            // singleton with the same meetId is marked not uploaded and its meetId
                            // is cleared, so it no longer refers to the removed server record;
                            // SaveToDB stores that change for each match.
                            for(int j = 0; j < MeetRecordManagement.GetInstance().MeetRecordInfoList.Count; j++)
                            {
                                if (MeetRecordManagement.GetInstance().MeetRecordInfoList[j].meetId == meetInfo.meetId)
                                {
                                    MeetRecordManagement.GetInstance().MeetRecordInfoList[j].uploadFlag = false;
                                    MeetRecordManagement.GetInstance().MeetRecordInfoList[j].meetId = string.Empty;
                                    MeetRecordManagement.GetInstance().SaveToDB();
                                }
                            }
                        }
                    }

                }

                // Runs after any confirmed delete, whether or not DeleteRecord succeeded.
                this.Close();
            }
        }


        #region 获取ListBox中的ScrollViewer
        /// <summary>
        /// Depth-first search for the first visual of type T: each child is tested, and if it is
        /// not a T its whole subtree is searched before the next sibling. For ListBox → Border →
        /// ScrollViewer, the Border fails the test and the recursion into it returns the
        /// ScrollViewer. It returns default(T), i.e. null, when no match exists.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);

            int numVisuals = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                Visual v = (Visual)VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }
        #endregion

        private void btn_left_Click(object sender, RoutedEventArgs e)
        {
            // Looks the ScrollViewer up again on each click instead of caching it, then steps 200
            // units back from the current horizontal offset.
            var checkInListScrollViewer = GetVisualChild<ScrollViewer>(imageListbox);
            double scrollTo = checkInListScrollViewer.HorizontalOffset - 200;
            checkInListScrollViewer.ScrollToHorizontalOffset(scrollTo);
        }

        private void btn_right_Click(object sender, RoutedEventArgs e)
        {
            var checkInListScrollViewer = GetVisualChild<ScrollViewer>(imageListbox);

            // Mirror of btn_left_Click: moves 200 units forward from the current offset.
            double scrollTo = checkInListScrollViewer.HorizontalOffset + 200;
            checkInListScrollViewer.ScrollToHorizontalOffset(scrollTo);
        }

        /// <summary>
        /// 下载资料文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_download_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = "D:\\";
            saveFileDialog.Filter = "ASGX|*.asgx";
            // The title is passed through ReplaceBadCharOfFileName before it becomes the suggested
            // file name.
            saveFileDialog.FileName = string.Format("{0}.asgx", CommonFunction.ReplaceBadCharOfFileName(meetInfo.title));
            saveFileDialog.DefaultExt = ".asgx";
            if (saveFileDialog.ShowDialog() == true)
            {
                // The archive is first built in a "elriria" folder under the system temp path,
                // which is created on first use.
                string para_tempPath = System.IO.Path.GetTempPath() + @"elriria\";
                if (!Directory.Exists(para_tempPath))
                {
                    Directory.CreateDirectory(para_tempPath);
                }

                // The server folder path is built by plain concatenation, so serverPath must
                // already end with a separator: a serverPath of "C:\rec\" and a meetId of "42"
                // give "C:\rec\42".
                string para_zipPathName = vm.serverPath + meetInfo.meetId;                      // 压缩后的文件路径及名称

                // The temp zip takes the chosen file's name without its extension, so choosing
                // "Report.asgx" builds "Report.zip" in the temp folder. If the record's folder
                // does not exist, nothing is written and no message is shown.
                string para_zipName = System.IO.Path.GetFileNameWithoutExtension(saveFileDialog.FileName);
                string zipFilePath = para_tempPath + para_zipName + ".zip";
                if (Directory.Exists(para_zipPathName))
                {
                    ZipHelper.ZipDir(para_zipPathName, zipFilePath, 5, Common.APSla.CoolMainContent.zipPassword);
                    // Copy overwrites any file already at the chosen path, which the save dialog
                    // has let the user confirm. The temp zip is then deleted, so only the .asgx
                    // file remains.
                    File.Copy(zipFilePath, saveFileDialog.FileName, true);
                    File.Delete(zipFilePath);
                }
            }
        }


        /// <summary>
        /// 最大化会议记录预览窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            // Maximizes by hand instead of through WindowState: the window is placed at (-10, -10)
            // and made 20 units wider and taller than the work area, so a 1920×1040 work area
            // gives a 1940×1060 window. Swapping BtnNor and BtnMax keeps only one of them visible.
            Left = -10;
            Top = -10;
            this.Width = SystemParameters.WorkArea.Width + 20;
            this.Height = SystemParameters.WorkArea.Height + 20;
            BtnNor.Visibility = Visibility.Visible;
            BtnMax.Visibility = Visibility.Collapsed;
        }
        /// <summary>
        /// 恢复会议记录预览窗口，非最大化界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnNor_Click(object sender, RoutedEventArgs e)
        {
            // Restores a fixed 1064×700 size centred in the work area: for 1920×1040, Left = (1920
            // − 1064) / 2 = 428 and Top = (1040 − 700) / 2 = 170.
            Left = (SystemParameters.WorkArea.Width - 1064) / 2;
            Top = (SystemParameters.WorkArea.Height - 700) / 2;
            this.Width = 1064;
            this.Height = 700;
            BtnNor.Visibility = Visibility.Collapsed;
            BtnMax.Visibility = Visibility.Visible;
        }
        /// <summary>
        /// 最小化会议记录预览窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            // Unlike maximize and restore, minimizing uses WindowState, so the sizes set by those
            // handlers are kept while minimized.
            WindowState = WindowState.Minimized;
        }
        #endregion

        #region "图片预览页面处理"
        /// <summary>
        /// 鼠标移到预览image控件显示页面时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_showImage_MouseMove(object sender, MouseEventArgs e)
        {
            // Runs on every mouse movement over the image grid; both panels stay visible until
            // MouseLeave collapses them.
            sp_MaxOrMin.Visibility = Visibility.Visible;
            sp_showOrHide.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 鼠标移开预览image控件显示页面时处理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void grid_showImage_MouseLeave(object sender, MouseEventArgs e)
        {
            sp_MaxOrMin.Visibility = Visibility.Collapsed;
            sp_showOrHide.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 最大化按钮，点击后图片预览控件占满整个屏幕
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_maxImage_Click(object sender, RoutedEventArgs e)
        {
            // Image full-screen uses the primary screen size rather than the work area, so it also
            // covers the taskbar region; row1 drops to zero height to hide the top row until
            // btn_minImage_Click sets it back to 115.
            this.Left = -10;
            this.Top = -10;
            this.Width = SystemParameters.PrimaryScreenWidth + 20;
            this.Height = SystemParameters.PrimaryScreenHeight + 20;
            row1.Height = new GridLength(0);
            btn_maxImage.Visibility = Visibility.Collapsed;
            btn_minImage.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// 最小化按钮，点击后图片预览控件显示在下方
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_minImage_Click(object sender, RoutedEventArgs e)
        {
            this.Left = (SystemParameters.PrimaryScreenWidth - 1064) / 2;
            // Centres the 1064×700 window on the primary screen and raises it 20 units: for
            // 1920×1080, Left = 428 and Top = (1080 − 700) / 2 − 20 = 170.
            this.Top = (SystemParameters.PrimaryScreenHeight - 700) / 2 - 20;
            this.Width = 1064;
            this.Height = 700;
            row1.Height = new GridLength(115);
            btn_maxImage.Visibility = Visibility.Visible;
            btn_minImage.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 隐藏图片列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_hideList_Click(object sender, RoutedEventArgs e)
        {
            // A zero height collapses the image list row; btn_showList_Click sets it back to a
            // fixed 150, not to whatever height the row had before it was hidden.
            this.row3.Height = new GridLength(0);
            this.btn_showList.Visibility = Visibility.Visible;
            this.btn_hideList.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// 显示图片列表
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_showList_Click(object sender, RoutedEventArgs e)
        {
            this.row3.Height = new GridLength(150);
            this.btn_showList.Visibility = Visibility.Collapsed;
            this.btn_hideList.Visibility = Visibility.Visible;
        }


        #endregion

        #region "会议录音及会议文本相关处理"
        /// <summary>
        /// 语音转文字
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_voiceToText_Click(object sender, RoutedEventArgs e)
        { 
        }

        /// <summary>
        /// 导出录音文件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_exportVoice_Click(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// 导出文本
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btn_exportText_Click(object sender, RoutedEventArgs e)
        {
          
        }
        #endregion
    }
}
