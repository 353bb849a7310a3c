using System;
using System.Drawing;
using System.IO;
using System.Windows.Media.Imaging;

namespace CymeTia.Common
{
    /// <summary>
    /// 公共函数
    /// </summary>
    public static class CommonFunction
    {
        /// <summary>
        /// 删除文件夹及其内容（不存在时什么也不做）
        /// </summary>
        public static void DeleteDir(string dir)
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        /// <summary>
        /// 把文件名中不允许的字符换成下划线
        /// </summary>
        public static string ReplaceBadCharOfFileName(string fileName)
        {
            foreach (char c in Path.GetInvalidFileNameChars())
                fileName = fileName.Replace(c, '_');
            return fileName;
        }

        /// <summary>
        /// 读取图片资源（如 pack://application:,,,/Images/login/logo.png）为 Bitmap
        /// </summary>
        public static Bitmap BitmapImageToBitmap(string uri)
        {
            BitmapImage bitmapImage = new BitmapImage(new Uri(uri));
            using (MemoryStream ms = new MemoryStream())
            {
                BitmapEncoder encoder = new PngBitmapEncoder();
                encoder.Frames.Add(BitmapFrame.Create(bitmapImage));
                encoder.Save(ms);
                return new Bitmap(new Bitmap(ms));
            }
        }

        /// <summary>
        /// Bitmap 转 WPF 的 BitmapImage
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            return View.FrmBlurWindow.BitmapToBitmapImage(bitmap);
        }
    }
}
