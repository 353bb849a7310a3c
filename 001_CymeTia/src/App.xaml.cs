/*
 * Sets up the WPF application so only one copy runs at a time and so errors are logged instead of
 * ending the program. The constructor hooks four exception handlers and then configures logging.
 * OnStartup then takes a named mutex. The first copy starts a pipe-server thread, sets the thread
 * culture, picks the interface language and opens either the main window or the record window. A
 * later copy sends its file path, or the word CymeTia, through the pipe and exits; the server
 * thread passes each message to the UI dispatcher.
 */
using CymeTia.Helper;
using CymeTia.Langs.Localization;
using CymeTia.ViewModel;
using System;
using System.Globalization;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace CymeTia
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// 初始化程序集
        /// </summary>
        public App()
        {
            //单个应用域中绑定异常抓取事件
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(App_DispatcherUnhandledException);
            // Tasks whose exceptions were never read raise this event when they are finalized; the
            // handler marks them observed and logs them.
            TaskScheduler.UnobservedTaskException += new EventHandler<UnobservedTaskExceptionEventArgs>(TaskScheduler_UnobservedTaskException);
            // Exceptions on threads other than the UI thread reach only this handler, which logs
            // them but cannot stop termination when IsTerminating is true.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);
            //单个应用域中绑定异常抓取事件
            Current.DispatcherUnhandledException += new DispatcherUnhandledExceptionEventHandler(Current_DispatcherUnhandledException);

            //设置日志
            LogHelper.SetConfig();
        }

        /// <summary>
        /// 全局处理未捕获的异常（UI线程）
        /// </summary>
        private void App_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            #region 没处理错误
            // Setting Handled keeps the application running after a UI-thread exception. Both
            // dispatcher handlers are subscribed, so each runs and the same exception is logged
            // twice.
            LogHelper.Error(GetType(), "没处理错误_DispatcherUnhandledException", e.Exception);
            //异常处理完成
            e.Handled = true;
            #endregion
        }


        /// <summary>
        /// Current的DispatcherUnhandledException事件
        /// </summary>
        private void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            #region 未处理异常
            LogHelper.Error(GetType(), "未处理异常_NotImplementedException", e.Exception);
            e.Handled = true;
            #endregion
        }



        /// <summary>
        /// CurrentDomain的UnhandledException事件
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            #region CurrentDomain的UnhandledException事件
            // ExceptionObject is typed object, so currException is null when the thrown object is
            // not an Exception.
            Exception currException = e.ExceptionObject as Exception;
            LogHelper.Info(GetType(), $"指示公共语言运行时是否即将终止:{e.IsTerminating}");
            LogHelper.Error(GetType(), "未处理异常_NotImplementedException", currException);
            #endregion
        }

        // 未观察任务异常事件
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            // SetObserved is called before the info line, so that line reports Observed as true.
            e.SetObserved();
            LogHelper.Info(GetType(), $"此异常是否已标记为“已观察到”:{e.Observed}");
            LogHelper.Error(GetType(), "没处理错误_NotImplementedException", e.Exception);
        }


        /// <summary>
        /// Static so both OnStartup and the pipe server can set the path before a ShowRecordWindow
        /// is created.
        /// </summary>
        public static string inPutFilePath = string.Empty;
        protected override void OnStartup(StartupEventArgs e)
        {
            // GetMutex runs before anything else, so a second copy starts no pipe server of its
            // own and opens no window.
            if (!GetMutex())
            {
                StartPipeClient(e.Args);
                // Exits before base.OnStartup, so this copy never opens a window; a record file it
                // was given is sent to the first copy, which opens it.
                Environment.Exit(0);
            }
            else
            {
                // Started first so that later copies, which wait in Connect until a server exists,
                // are served while this copy is still starting.
                StartPipeServer();
                // This must precede InitLanguage, which reads the culture it may change: a de-DE
                // system becomes en-US here and then gets en_us, while zh-TW stays and gets zh_cn.
                InitSysSetting();
                InitLanguage();
                if (e.Args.Count() > 0)
                {
                    // Only the first argument is used, and any extra arguments are ignored.
                    inPutFilePath = e.Args[0];
                    StartupUri = new Uri("ShowRecordWindow.xaml", UriKind.Relative);
                }
                else
                    StartupUri = new Uri("MainWindow.xaml", UriKind.Relative);
                base.OnStartup(e);
            }

        }
        /// <summary>
        /// Held in a static field so the mutex handle stays open, and the name stays claimed, for
        /// as long as the process runs.
        /// </summary>
        private static Mutex singleMutex = null;

        public static bool GetMutex()
        {
            bool isFisrt;
            // With initial ownership requested, the first process creates the named mutex and gets
            // true; later processes open the existing one and get false.
            singleMutex = new Mutex(true, "CymeTia@#$#", out isFisrt);
            return isFisrt;
        }

        private void StartPipeClient(string[] args)
        {
            var npc = new NamedPipeClientStream(".", "CymeTia", PipeDirection.InOut);
            // Connect has no timeout, so this blocks until a server on pipe "CymeTia" accepts the
            // connection.
            npc.Connect();
            try
            {
                var sr = new System.IO.StreamWriter(npc);
                // GetFullPath resolves a relative argument against this copy's working directory,
                // because the first copy may run from somewhere else. An absolute path can never
                // equal the bare word CymeTia, which serves as the bring-to-front request.
                sr.WriteLine(args.Length > 0 ? System.IO.Path.GetFullPath(args[0]) : "CymeTia");
                sr.Flush();
            }
            finally
            {
                npc.Close();
            }
        }

        /// <summary>
        /// 第一个程序的管道服务：后来的程序连接时把主窗口带到前面，或打开它带来的记录文件
        /// </summary>
        private void StartPipeServer()
        {
            new Thread(() =>
            {
                while (true)
                {
                    // A new server instance on each pass lets the next copy connect once the
                    // previous one is handled, and the using block disposes it after one line is
                    // read.
                    using (var server = new NamedPipeServerStream("CymeTia", PipeDirection.InOut))
                    {
                        server.WaitForConnection();
                        string line = new System.IO.StreamReader(server).ReadLine();
                        // Windows must be created and changed on the UI thread, so the work is
                        // posted to the dispatcher; line is a local, so each posted action keeps
                        // its own message.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // 后来的程序带着记录文件启动时，打开这个文件
                            if (line != "CymeTia")
                            {
                                // The path is stored before the window is created, in the same way
                                // that startup sets it before ShowRecordWindow opens.
                                inPutFilePath = line;
                                new ShowRecordWindow().Show();
                                return;
                            }
                            Window window = Current.MainWindow;
                            if (window == null)
                                return;
                            window.Show();
                            // A minimized window is restored before Activate, because Show alone
                            // does not un-minimize it.
                            if (window.WindowState == WindowState.Minimized)
                                window.WindowState = WindowState.Normal;
                            window.Activate();
                        }));
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void InitSysSetting()
        {
            string threadCulture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name.ToLower();
            // The names are lowercased to match the lowered culture name, so "zh-CN" becomes
            // "zh-cn"; any culture not in this list falls back to en-US for both formatting and
            // UI.
            string[] options = new string[] { "zh-cn", "zh-sg", "zh-tw", "zh-hk", "zh-mo", "ko-kr", "re-it" };
            if (!options.Contains(threadCulture))
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = new CultureInfo("en-US");
                System.Threading.Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
            }
        }

        /// <summary>
        /// 界面语言：设置 Language，没有时按界面区域（中文 zh_cn，其余 en_us）
        /// </summary>
        public void InitLanguage()
        {
            // language is set before the registry is first read: a first start writes it there.
            CommonViewModel.Current.language = Thread.CurrentThread.CurrentUICulture.Name.ToLower().StartsWith("zh") ? "zh_cn" : "en_us";
            // A non-empty registry value overrides the culture-based default; if the value is
            // empty or missing, the default stays.
            string language = RegistryHelper.GetValue("Language");
            if (!string.IsNullOrEmpty(language))
                CommonViewModel.Current.language = language;
            CommonViewModel.Current.LanguageDefn = new UILanguageDefn(CommonViewModel.Current.language);
        }
    }

}
