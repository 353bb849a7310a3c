/*
 * Stores up to three command-line arguments in static fields before startup continues. A missing
 * argument leaves its field as an empty string, and extra arguments are ignored.
 */
using System.Windows;

namespace UpdateApp
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// 命令行：UpdateApp.exe 当前版本 最新版本 升级包地址
    /// </summary>
    public partial class App : Application
    {
        public static string version = string.Empty;
        public static string newVersion = string.Empty;
        public static string downLoadFilePath = string.Empty;

        protected override void OnStartup(StartupEventArgs e)
        {
            if (e.Args.Length > 0) version = e.Args[0];
            if (e.Args.Length > 1) newVersion = e.Args[1];
            if (e.Args.Length > 2) downLoadFilePath = e.Args[2];
            base.OnStartup(e);
        }
    }
}
