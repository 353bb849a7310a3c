using ICSharpCode.SharpZipLib.Zip;
using System.IO;

namespace CymeTia.Helper
{
    /// <summary>
    /// 压缩/解压（带密码的 zip）
    /// </summary>
    public static class ZipHelper
    {
        /// <summary>
        /// 把文件夹 dir 里的文件压缩为 zipPath
        /// </summary>
        /// <param name="level">压缩级别 0-9</param>
        public static void ZipDir(string dir, string zipPath, int level, string password)
        {
            FastZip zip = new FastZip();
            zip.Password = password;
            zip.CompressionLevel = (ICSharpCode.SharpZipLib.Zip.Compression.Deflater.CompressionLevel)level;
            zip.CreateZip(zipPath, dir, true, null);
        }

        /// <summary>
        /// 把 zip 解压到文件夹 dir；密码不对时抛出异常
        /// </summary>
        public static void UnZip(string zipPath, string dir, string password)
        {
            Directory.CreateDirectory(dir);
            FastZip zip = new FastZip();
            zip.Password = password;
            zip.ExtractZip(zipPath, dir, null);
        }
    }
}
