/*
 * Shows a list of recorded files from a ShowRecordViewModel and previews the selected one as an
 * image. The list box is bound to FileInfoList, and its selection index is used to find the file
 * path, which is loaded into imagePreview. Closing the window deletes the directory at vm.dirPath.
 * The remaining handlers resize the window, scroll the thumbnail strip, and collapse or restore
 * the grid rows that hold the title area and the file list.
 */
using CymeTia.Common.APSla;
using CymeTia.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CymeTia
{
    /// <summary>
    /// ShowRecordWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ShowRecordWindow : Window
    {
        /// <summary>
        /// Created in the constructor and used as DataContext. The handlers read FileInfoList and
        /// dirPath from it.
        /// </summary>
        ShowRecordViewModel vm;
        public ShowRecordWindow()
        {
            InitializeComponent();
            vm = new ShowRecordViewModel();
            this.DataContext = vm;
            // Any UI culture other than Chinese (PRC) switches the title to English. The
            // lower-casing lets "zh-CN" match "zh-cn".
            if (System.Threading.Thread.CurrentThread.CurrentUICulture.Name.ToLower() != "zh-cn")
            {
                this.tb_title.Text = "Presentation Record";
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // The record directory is deleted before the window closes, so the files in the list
            // no longer exist on disk afterward.
            Common.CommonFunction.DeleteDir(vm.dirPath);
            this.Close();
        }

        private void grid_fileList_MouseEnter(object sender, MouseEventArgs e)
        {
            this.btn_left.Visibility = Visibility.Visible;
            this.btn_right.Visibility = Visibility.Visible;
        }

        private void grid_fileList_MouseLeave(object sender, MouseEventArgs e)
        {
            this.btn_left.Visibility = Visibility.Hidden;
            this.btn_right.Visibility = Visibility.Hidden;
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex indexes FileInfoList directly because the ListBox is bound to that
            // list. It is -1 when the selection is cleared or the list is reset.
            if (this.imageListbox.SelectedIndex < 0)
            {
                return;
            }
            string strPath = vm.FileInfoList[this.imageListbox.SelectedIndex].filePath;
            BitmapImage bitmapImage = new BitmapImage();

            // If the file is missing, the preview is cleared rather than given a BitmapImage that
            // was never initialised.
            if (System.IO.File.Exists(strPath))
            {
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                // The whole file is read into memory, and OnLoad decodes it during EndInit, so the
                // stream can be disposed by the using block and no handle stays open on the file.
                // Freeze makes the finished bitmap read-only.
                using (System.IO.Stream temp = new System.IO.MemoryStream(System.IO.File.ReadAllBytes(strPath)))
                {
                    bitmapImage.StreamSource = temp;
                    bitmapImage.EndInit();
                    bitmapImage.Freeze();
                }
            }
            else
            {
                bitmapImage = null;
            }
            this.imagePreview.Source = bitmapImage;
        }

        /// <summary>
        /// Depth-first search: each child is searched fully before its next sibling. The first
        /// match found is returned, or null when the tree has none.
        /// </summary>
        private T GetVisualChild<T>(DependencyObject parent) where T : Visual
        {
            T child = default(T);
            var count = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < count; i++)
            {
                var v = (Visual)VisualTreeHelper.GetChild(parent, i);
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

        private void btn_left_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = GetVisualChild<ScrollViewer>(this.imageListbox);
            // Each click scrolls the thumbnail strip 200 device-independent units to the left; the
            // right button mirrors it with +200.
            double horizontVal = scrollViewer.HorizontalOffset - 200;
            scrollViewer.ScrollToHorizontalOffset(horizontVal);

        }
        private void btn_right_Click(object sender, RoutedEventArgs e)
        {
            var scrollViewer = GetVisualChild<ScrollViewer>(this.imageListbox);
            double horizontVal = scrollViewer.HorizontalOffset + 200;
            scrollViewer.ScrollToHorizontalOffset(horizontVal);
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void BtnMax_Click(object sender, RoutedEventArgs e)
        {
            // Places the window 10 units past every edge of the work area. For example, a
            // 1920x1040 work area gives a 1940x1060 window at (-10, -10).
            this.Left = -10;
            this.Top = -10;
            this.Width = SystemParameters.WorkArea.Width + 20;
            this.Height = SystemParameters.WorkArea.Height + 20;
            this.BtnNor.Visibility = Visibility.Visible;
            this.BtnMax.Visibility = Visibility.Hidden;
        }

        private void BtnNor_Click(object sender, RoutedEventArgs e)
        {
            // Restores a 1064x700 window centred in the work area. On a 1920-wide area, Left =
            // (1920 - 1064) / 2 = 428.
            this.Left = (SystemParameters.WorkArea.Width - 1064) / 2;
            this.Top = (SystemParameters.WorkArea.Height - 700) / 2;
            this.Width = 1064;
            this.Height = 700;
            this.BtnNor.Visibility = Visibility.Hidden;
            this.BtnMax.Visibility = Visibility.Visible;
        }

        private void BtnMin_Click(object sender, RoutedEventArgs e)
        {
            WindowState = System.Windows.WindowState.Minimized;
        }

        #region 控制图片放大与缩小的相关设置
        private void grid_showImage_MouseMove(object sender, MouseEventArgs e)
        {
            this.sp_MaxOrMin.Visibility = Visibility.Visible;
            this.sp_showOrHide.Visibility = Visibility.Visible;
        }

        private void grid_showImage_MouseLeave(object sender, MouseEventArgs e)
        {
            this.sp_MaxOrMin.Visibility = Visibility.Hidden;
            this.sp_showOrHide.Visibility = Visibility.Hidden;
        }

        private void btn_maxImage_Click(object sender, RoutedEventArgs e)
        {
            this.Left = -10;
            this.Top = -10;
            // Unlike BtnMax_Click, this sizes to the full primary screen rather than the work
            // area. Setting row1 to 0 collapses that row so the image gets the freed height.
            this.Width = SystemParameters.PrimaryScreenWidth + 20;
            this.Height = SystemParameters.PrimaryScreenHeight + 20;
            this.row1.Height = new GridLength(0);
            this.btn_maxImage.Visibility = Visibility.Hidden;
            this.btn_minImage.Visibility = Visibility.Visible;
        }

        private void btn_minImage_Click(object sender, RoutedEventArgs e)
        {
            this.Left = (SystemParameters.PrimaryScreenWidth - 1064) / 2;
            // The extra -20 places the window 20 units above the vertical centre. Row1 is restored
            // to 100 below.
            this.Top = (SystemParameters.PrimaryScreenHeight - 700) / 2 - 20;
            this.Width = 1064;
            this.Height = 700;
            this.row1.Height = new GridLength(100);
            this.btn_maxImage.Visibility = Visibility.Visible;
            this.btn_minImage.Visibility = Visibility.Hidden;
        }

        private void btn_hideList_Click(object sender, RoutedEventArgs e)
        {
            // Collapsing row3 to 0 hides the file list; btn_showList_Click gives it back a fixed
            // 150.
            this.row3.Height = new GridLength(0);
            this.btn_showList.Visibility = Visibility.Visible;
            this.btn_hideList.Visibility = Visibility.Hidden;
        }

        private void btn_showList_Click(object sender, RoutedEventArgs e)
        {
            this.row3.Height = new GridLength(150);
            this.btn_showList.Visibility = Visibility.Hidden;
            this.btn_hideList.Visibility = Visibility.Visible;
        }
        #endregion
    }
}
