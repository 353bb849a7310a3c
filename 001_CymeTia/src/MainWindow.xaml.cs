using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Model.Entity.Request;
using CymeTia.View;
using CymeTia.View.Http;
using CymeTia.ViewModel;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Pipes;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace CymeTia
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑：程序的主窗口，连接设备并分发设备事件
    /// </summary>
    public partial class MainWindow : Window
    {
        #region 变量
        //演示器设备
        private readonly PresenterDevice device = new PresenterDevice();
        //当前型号的设置窗口
        private Window settingWindow;
        private LoginWindow loginWindow;
        private HelpWindow helpWindow;
        //提醒时间设置窗口
        private SetTimerWindow setTimerWindow;
        //提醒倒计时
        private DispatcherTimer reminderTimer;
        //会议记录
        private readonly Helper.MeetRecorder meetRecorder = new Helper.MeetRecorder();
        #endregion

        public MainWindow()
        {
            InitializeComponent();
            Directory.CreateDirectory(CoolMainContent.ElririaMainPath);
            CoolMainContent.loginViewModel = new LoginViewModel();

            StartPipeServer();

            device.ConnectChanged += b => Dispatcher.BeginInvoke(new Action(() => Device_ConnectChanged(b)));
            device.KeyEvent += name => Dispatcher.BeginInvoke(new Action(() => Device_KeyEvent(name)));
            device.Open();

            SettingManager.GetInstance().InitialTimers();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //记住的账号自动登录
            string path = CoolMainContent.ElririaMainPath + @"\user.json";
            if (File.Exists(path))
            {
                LoginRequest req = JsonConvert.DeserializeObject<LoginRequest>(File.ReadAllText(path));
                CoolMainContent.loginViewModel.AutoLogin(req);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            Application.Current.Shutdown();
        }

        #region 单实例：第二个程序通过管道唤醒
        private void StartPipeServer()
        {
            new Thread(() =>
            {
                while (true)
                {
                    using (var server = new NamedPipeServerStream("CymeTia", PipeDirection.InOut))
                    {
                        server.WaitForConnection();
                        new StreamReader(server).ReadLine();
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            Show();
                            if (WindowState == WindowState.Minimized)
                                WindowState = WindowState.Normal;
                            Activate();
                        }));
                    }
                }
            }) { IsBackground = true }.Start();
        }
        #endregion

        #region 窗口
        private void btn_setting_Click(object sender, RoutedEventArgs e)
        {
            if (settingWindow == null)
            {
                if (CoolMainContent.DeviceModel == eDevicemodel.A32_1 || CoolMainContent.DeviceModel == eDevicemodel.A32_2)
                    settingWindow = new MainWindowA32S();
                else
                    settingWindow = new MainWindowA9S();
            }
            settingWindow.Show();
            settingWindow.Activate();
        }

        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            if (loginWindow == null)
            {
                loginWindow = new LoginWindow();
                loginWindow.SetGif();
            }
            loginWindow.InitData();
            loginWindow.Show();
            loginWindow.Activate();
        }

        private void btn_help_Click(object sender, RoutedEventArgs e)
        {
            if (helpWindow == null)
            {
                helpWindow = new HelpWindow();
                helpWindow.Closed += (s, a) => helpWindow = null;
            }
            helpWindow.Show();
            helpWindow.Activate();
        }
        #endregion

        #region 账号
        /// <summary>
        /// 记住登录账号；用户名和密码为空时删除记住的账号
        /// </summary>
        public void WriteUsernameAndPassword(string username, string password)
        {
            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
                CoolMainContent.loginViewModel.DeleteRememberPassword();
            else
                CoolMainContent.loginViewModel.RememberPassword(new LoginRequest() { phone = username, password = password });
        }
        #endregion

        #region 设备
        private void Device_ConnectChanged(bool bConnected)
        {
            CoolMainContent.bUsbConnected = bConnected;
            if (bConnected)
            {
                CoolMainContent.DeviceModel = device.DeviceModel;
                CoolMainContent.loginViewModel.DeviceSn = device.DeviceSn;
                CoolMainContent.loginViewModel.DeviceType = device.DeviceModel.ToString();
                tb_device.Text = string.Format("{0}  {1}", device.DeviceModel, device.DeviceSn);
                SendStateData(true);
                if (!CoolMainContent.bOperationTeach)
                    ShowOperationTeach();
            }
            else
            {
                SettingManager.GetInstance().UpdateScreenChanage();
                tb_device.Text = string.Empty;
            }
        }

        /// <summary>
        /// 设备按键事件
        /// </summary>
        private void Device_KeyEvent(string name)
        {
            if (!CoolMainContent.bUsbConnected)
                return;

            TeachRecvMessage(name);

            #region 提醒时间
            if (setTimerWindow != null)
            {
                if (name == "PageUp_Click")
                {
                    setTimerWindow.SetTimer_Up();
                    return;
                }
                if (name == "PageDown_Click")
                {
                    setTimerWindow.SetTimer_Down();
                    return;
                }
            }
            if (name == "Reminder_Click")
            {
                ShowTimerWindow();
                return;
            }
            #endregion

            #region 会议记录
            if (name == "Meeting_Start")
                meetRecorder.Start();
            else if (name == "Meeting_Stop")
                meetRecorder.Stop();
            else if (name == "PageUp_Click" || name == "PageDown_Click")
                meetRecorder.PageTurn();
            #endregion
        }

        /// <summary>
        /// 发送当前状态（自定义按键、提醒）到设备
        /// </summary>
        public void SendStateData(bool bConnect)
        {
            device.Send(string.Format("StateData {0} UpKeyCustom={1} DownKeyCustom={2} IsReminder={3} nReminderTime={4}",
                bConnect, Helper.RegistryHelper.GetValue("UpKeyCustom"), Helper.RegistryHelper.GetValue("DownKeyCustom"),
                CoolMainContent.IsReminder, CoolMainContent.nReminderTime));
        }

        /// <summary>
        /// 发送画笔开关到设备
        /// </summary>
        public void SendDrawPenEnable(bool bEnable)
        {
            device.Send(string.Format("DrawPenEnable {0}", bEnable));
        }
        #endregion

        #region 操作教学
        //操作教学窗口（关闭时只隐藏）
        private Window teachWindow;

        /// <summary>
        /// 打开当前型号的操作教学；已打开时只激活
        /// </summary>
        private void ShowOperationTeach()
        {
            if (teachWindow != null && teachWindow.IsVisible)
            {
                teachWindow.Activate();
                return;
            }
            teachWindow?.Close();
            if (CoolMainContent.DeviceModel == eDevicemodel.A9M)
                teachWindow = new Teach.OperationTeachWindowA9M();
            else if (CoolMainContent.DeviceModel == eDevicemodel.A8_Pluse)
                teachWindow = new Teach.OperationTeachWindowA8N();
            else if (CoolMainContent.DeviceModel == eDevicemodel.A16)
                teachWindow = new Teach.OperationTeachWindowA16();
            else
                teachWindow = new OperationTeachWindow();
            teachWindow.Show();
        }

        private void btn_teach_Click(object sender, RoutedEventArgs e)
        {
            ShowOperationTeach();
        }

        /// <summary>
        /// 操作教学打开时，设备事件交给它（事件名即教学步骤名）
        /// </summary>
        private void TeachRecvMessage(string name)
        {
            if (teachWindow == null || !teachWindow.IsVisible)
                return;
            if (teachWindow is Teach.OperationTeachWindowA9M a9m && Enum.TryParse(name, out eOperationStep stepA9M))
                a9m.RecvMessage(stepA9M);
            else if (teachWindow is Teach.OperationTeachWindowA8N a8n && Enum.TryParse(name, out eOperationStepA8N stepA8N))
                a8n.RecvMessage(stepA8N);
            else if (teachWindow is Teach.OperationTeachWindowA16 a16 && Enum.TryParse(name, out eOperationStepA16 stepA16))
                a16.RecvMessage(stepA16);
            else if (teachWindow is OperationTeachWindow other && Enum.TryParse(name, out eOperationStep step))
                other.RecvMessage(step);
        }
        #endregion

        #region 提醒
        private void ShowTimerWindow()
        {
            reminderTimer?.Stop();
            if (setTimerWindow == null)
            {
                setTimerWindow = new SetTimerWindow();
                setTimerWindow.Show();
            }
            else
            {
                setTimerWindow.Update();
            }
        }

        public void SetReminderUp(int setup)
        {
            CoolMainContent.nReminderTime = Math.Min(99, CoolMainContent.nReminderTime + setup);
        }

        public void SetReminderDown(int setup)
        {
            CoolMainContent.nReminderTime = Math.Max(1, CoolMainContent.nReminderTime - setup);
        }

        /// <summary>
        /// 关闭提醒时间设置窗口，开始提醒倒计时
        /// </summary>
        public void CloseTimerWindow()
        {
            if (setTimerWindow != null)
            {
                setTimerWindow.Close();
                setTimerWindow = null;
            }
            CoolMainContent.IsReminder = true;
            SendStateData(true);
            reminderTimer?.Stop();
            reminderTimer = new DispatcherTimer() { Interval = TimeSpan.FromMinutes(CoolMainContent.nReminderTime) };
            reminderTimer.Tick += (s, e) =>
            {
                reminderTimer.Stop();
                //提醒时间到，通知设备
                device.Send("Reminder");
            };
            reminderTimer.Start();
        }
        #endregion
    }
}
