/*
 * Hosts the main window, which opens the presenter device and turns its events into actions.
 * Device callbacks are marshalled to the UI thread, and Device_KeyEvent then passes each key name
 * in turn to the teaching window, the reminder setter, the meeting recorder, the on-screen
 * presentation tools and the custom key mapping. Shared state lives in static CoolMainContent
 * fields (connection, model, the open screen function, reminder settings), and settings go back to
 * the device as text commands. The window also checks for updates, restores a remembered login and
 * opens the settings, login, help and teaching windows.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Model.Entity.Request;
using CymeTia.View;
using CymeTia.View.Http;
using CymeTia.View.Msg;
using CymeTia.ViewModel;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Runtime.InteropServices;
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
        /// <summary>
        /// Unlike settingWindow and helpWindow, no Closed handler clears this field, so one
        /// instance is reused and re-initialized on each click.
        /// </summary>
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
            // CreateDirectory does nothing if the folder already exists, so this is safe to call
            // on every start.
            Directory.CreateDirectory(CoolMainContent.ElririaMainPath);
            // Set before the device opens, because connection handling writes DeviceSn and
            // DeviceType into it.
            CoolMainContent.loginViewModel = new LoginViewModel();


            // BeginInvoke runs both handlers on the UI thread in arrival order, so they can touch
            // controls and shared state whatever thread the device raises events on.
            device.ConnectChanged += b => Dispatcher.BeginInvoke(new Action(() => Device_ConnectChanged(b)));
            device.KeyEvent += name => Dispatcher.BeginInvoke(new Action(() => Device_KeyEvent(name)));
            // The handlers are attached before Open, so any event raised once the device is open
            // gets handled.
            device.Open();

            SettingManager.GetInstance().InitialTimers();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            CheckNewVersion();
            //记住的账号自动登录
            string path = CoolMainContent.ElririaMainPath + @"\user.json";
            // Without user.json nothing is sent and the user logs in by hand.
            if (File.Exists(path))
            {
                LoginRequest req = JsonConvert.DeserializeObject<LoginRequest>(File.ReadAllText(path));
                CoolMainContent.loginViewModel.AutoLogin(req);
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            //后台线程仍在运行，结束整个进程以释放单实例互斥
            Environment.Exit(0);
        }

        #region 升级
        /// <summary>
        /// 开启自动升级时检查新版本，有新版本时启动 UpdateApp 并退出
        /// </summary>
        private void CheckNewVersion()
        {
            // With auto update off, nothing runs and no thread is started.
            if (!CoolMainContent.IsAutoUpdate)
                return;
            // The check runs on a background thread so the window stays responsive, and
            // IsBackground lets the process end without waiting for it.
            new Thread(() =>
            {
                var resp = Helper.HttpHelper.GetInstance().CheckNewVersion(CoolMainContent.Version, CommonViewModel.Current.language);
                // A null response from a failed check, or no new version, leaves the app running.
                if (resp == null || !resp.has_new_version)
                    return;
                // The updater is started from the UI thread with three space-separated arguments:
                // the current version, the new version and the download URL.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    //UpdateApp 以工作目录为程序目录
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UpdateApp.exe"),
                        string.Format("{0} {1} {2}", CoolMainContent.Version, resp.new_version, resp.soft_url)) { WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory });
                    // Exits right after launching the updater, so the two programs are not left
                    // running side by side.
                    Environment.Exit(0);
                }));
            }) { IsBackground = true }.Start();
        }
        #endregion

        #region 窗口
        private void btn_setting_Click(object sender, RoutedEventArgs e)
        {
            if (settingWindow == null)
            {
                // A32_1 and A32_2 get the A32 settings window and every other model gets the A9
                // one. The choice is only made when no window exists, so a model change shows
                // after the current window closes.
                if (CoolMainContent.DeviceModel == eDevicemodel.A32_1 || CoolMainContent.DeviceModel == eDevicemodel.A32_2)
                    settingWindow = new MainWindowA32S();
                else
                    settingWindow = new MainWindowA9S();
                // Clearing the field on close makes the next click build a fresh window.
                settingWindow.Closed += (s, a) => settingWindow = null;
            }
            settingWindow.Show();
            settingWindow.Activate();
        }

        private void btn_login_Click(object sender, RoutedEventArgs e)
        {
            if (loginWindow == null)
            {
                loginWindow = new LoginWindow();
                // SetGif runs only when the window is created, while InitData below runs on every
                // click.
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
            // Only when both are empty is the account forgotten; if just one is empty, the pair is
            // still saved.
            if (string.IsNullOrEmpty(username) && string.IsNullOrEmpty(password))
                CoolMainContent.loginViewModel.DeleteRememberPassword();
            else
                CoolMainContent.loginViewModel.RememberPassword(new LoginRequest() { phone = username, password = password });
        }
        #endregion

        #region 设备
        private void Device_ConnectChanged(bool bConnected)
        {
            // Stored first, because Device_KeyEvent ignores every key while this is false.
            CoolMainContent.bUsbConnected = bConnected;
            if (bConnected)
            {
                // Model and serial are copied into shared state that settings, teaching, meeting
                // records and function switching read.
                CoolMainContent.DeviceModel = device.DeviceModel;
                CoolMainContent.loginViewModel.DeviceSn = device.DeviceSn;
                CoolMainContent.loginViewModel.DeviceType = device.DeviceModel.ToString();
                tb_device.Text = string.Format("{0}  {1}", device.DeviceModel, device.DeviceSn);
                // Sends the stored custom key and reminder settings so the device matches the app
                // after each connect.
                SendStateData(true);
                // Teaching opens automatically on every connect while bOperationTeach is false.
                if (!CoolMainContent.bOperationTeach)
                    ShowOperationTeach();
            }
            else
            {
                // On disconnect only the screen state is refreshed and the label cleared; the
                // model and serial keep their last values.
                SettingManager.GetInstance().UpdateScreenChanage();
                tb_device.Text = string.Empty;
            }
        }

        /// <summary>
        /// 设备按键事件
        /// </summary>
        private void Device_KeyEvent(string name)
        {
            // Keys that arrive while disconnected are dropped.
            if (!CoolMainContent.bUsbConnected)
                return;

            // Teaching sees every event first but does not stop the handling below.
            TeachRecvMessage(name);

            #region 提醒时间
            // While the reminder setter is open, the page keys change the time and are consumed,
            // so they neither take screenshots nor run custom keys.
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
            // PageUp_Click and PageDown_Click go on to the custom key handling below, so a page
            // turn both schedules a screenshot and performs the mapped key.
            if (name == "Meeting_Start")
                meetRecorder.Start();
            else if (name == "Meeting_Stop")
                meetRecorder.Stop();
            else if (name == "PageUp_Click" || name == "PageDown_Click")
                meetRecorder.PageTurn();
            #endregion

            #region 演示功能
            ScreenFunction_KeyEvent(name);
            #endregion

            #region 自定义按键
            //上键、下键的单击、双击、长按：PageUp_Click、PageUp_DoubleClick、PageUp_LongPress、PageDown_...
            string[] keyEvent = name.Split('_');
            // Only two-part names that start with PageUp or PageDown get this far. For example,
            // "PageDown_LongPress" splits into PageDown and LongPress and gives index 2, while
            // "Function_Press" stops here.
            if (keyEvent.Length == 2 && (keyEvent[0] == "PageUp" || keyEvent[0] == "PageDown"))
            {
                int index = Array.IndexOf(new string[] { "Click", "DoubleClick", "LongPress" }, keyEvent[1]);
                if (index >= 0)
                    CustomKeyEvent(keyEvent[0] == "PageUp" ? eCustomKeyType.Up : eCustomKeyType.Down, index);
            }
            #endregion
        }

        /// <summary>
        /// 发送当前状态（自定义按键、提醒）到设备
        /// </summary>
        public void SendStateData(bool bConnect)
        {
            // Sent as one space-separated line: booleans format as True or False, and the custom
            // key strings go out exactly as stored in the registry.
            device.Send(string.Format("StateData {0} UpKeyCustom={1} DownKeyCustom={2} IsReminder={3} nReminderTime={4} IsScreenAlway={5}",
                bConnect, Helper.RegistryHelper.GetValue("UpKeyCustom"), Helper.RegistryHelper.GetValue("DownKeyCustom"),
                CoolMainContent.IsReminder, CoolMainContent.nReminderTime, CoolMainContent.IsScreenAlway));
        }

        /// <summary>
        /// 发送画笔开关到设备
        /// </summary>
        public void SendDrawPenEnable(bool bEnable)
        {
            device.Send(string.Format("DrawPenEnable {0}", bEnable));
        }
        #endregion

        #region 演示功能：激光笔、聚光灯、放大镜、标记笔、遮屏
        /// <summary>
        /// 设备按键打开、缩放、关闭当前功能的遮罩窗口（按键含义见操作教学）
        /// </summary>
        private void ScreenFunction_KeyEvent(string name)
        {
            SettingManager manager = SettingManager.GetInstance();
            // A16、A8N 长按下翻页缩小、长按上翻页放大，其余型号相反
            bool bReverse = CoolMainContent.DeviceModel == eDevicemodel.A16 || CoolMainContent.DeviceModel == eDevicemodel.A8_Pluse;
            switch (name)
            {
                //单触/长触功能键：开启当前功能，已开启时关闭
                case "Function_Touch":
                case "Function_LongTouch":
                    // Touch toggles: any open function is closed, and otherwise the function
                    // selected for this model opens.
                    if (CoolMainContent.screenModel != eScreenModel.None)
                        CloseScreenFunction();
                    else
                        OpenScreenFunction(GetSwitchModel());
                    break;
                //按功能键：切换到下一个功能
                case "Function_Press":
                    {
                        // Press moves the per-model selection and, if a function is showing, swaps
                        // it immediately; the selection is saved even when nothing is open.
                        eScreenModel model = NextSwitchModel(GetSwitchModel());
                        SetSwitchModel(model);
                        if (CoolMainContent.screenModel != eScreenModel.None)
                            OpenScreenFunction(model);
                        // The toast text comes from the key "Text_Mode_" plus the enum name, e.g.
                        // Text_Mode_Spotlight.
                        ShowMouseMode.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Mode_" + model));
                        break;
                    }
                //长按上/下翻页：放大、缩小
                case "Function_LongPressPageDown":
                    // Zoom applies to whichever function is open, and with none open it changes
                    // nothing.
                    ScreenFunctionZoom(!bReverse);
                    break;
                case "Function_LongPressPageUp":
                    ScreenFunctionZoom(bReverse);
                    break;
                //标记笔
                case "Function_LongPress":
                    // A long press toggles the pen depending on whether any drawing window is
                    // already open.
                    if (manager.GetDrawingWindoeCount() > 0)
                        ClosePen();
                    else
                        OpenPen(true);
                    break;
                case "Function_OpenPen":
                case "Function_DoubleClickOpenPen":
                    // Function_OpenPen opens the pen in pressed-down drawing mode, while the
                    // double-click variant opens it without.
                    OpenPen(name == "Function_OpenPen");
                    break;
                case "Function_ClosePen":
                    ClosePen();
                    break;
                //A8N、A16 的功能键
                case "Function_OpenLaser":
                    OpenScreenFunction(eScreenModel.Digitallaser);
                    break;
                case "Function_OpenMagnifier":
                    // On A16 this always opens the magnifier; on other models it opens the
                    // currently selected function.
                    OpenScreenFunction(CoolMainContent.DeviceModel == eDevicemodel.A16 ? eScreenModel.Magnifier : GetSwitchModel());
                    break;
                case "Function_DoubleClickOpenSpot":
                    OpenScreenFunction(eScreenModel.Spotlight);
                    break;
                // Any selection other than Spotlight, including Digitallaser, switches to
                // Spotlight.
                case "Function_DoubleSwitch":
                    {
                        //放大镜与聚光灯互换
                        eScreenModel model = GetSwitchModel() == eScreenModel.Spotlight ? eScreenModel.Magnifier : eScreenModel.Spotlight;
                        SetSwitchModel(model);
                        if (CoolMainContent.screenModel != eScreenModel.None)
                            OpenScreenFunction(model);
                        ShowMouseMode.Show(this, CommonViewModel.Current.LanguageDefn.GetTextValue("Text_Mode_" + model));
                        break;
                    }
                case "Function_CloseLaser":
                case "Function_CloseSpot":
                    CloseScreenFunction();
                    break;
                //空中鼠标
                case "Function_FlyMouse":
                    CoolMainContent.bFlyMouse = true;
                    break;
                case "Function_CloseFlyMouse":
                    CoolMainContent.bFlyMouse = false;
                    break;
                //双触功能键：切换到设备的实体激光
                case "Function_DoubleTouch":
                    // The physical laser needs one confirmation. Once it is accepted, later double
                    // touches just close the on-screen function, and if the dialog is declined
                    // nothing is closed.
                    if (!CoolMainContent.IsPhysicalLaser && PhysicalLaserMsg.Show(this) == true)
                        CoolMainContent.IsPhysicalLaser = true;
                    if (CoolMainContent.IsPhysicalLaser)
                        CloseScreenFunction();
                    break;
                //遮屏
                case "BlankScreen":
                    // Toggles depending on whether a black window is already open.
                    if (manager.GetBlackWindoeCount() > 0)
                        manager.CloseBlackWindow();
                    else
                        manager.OpenBlackWindow();
                    break;
            }
        }

        /// <summary>
        /// 功能键当前选中的功能（按型号存于设置）
        /// </summary>
        private eScreenModel GetSwitchModel()
        {
            // A9, A9M and A9Pro share one stored selection, A16 has its own, and all other models
            // share the default; SetSwitchModel has to map the models the same way.
            switch (CoolMainContent.DeviceModel)
            {
                case eDevicemodel.A9:
                case eDevicemodel.A9M:
                case eDevicemodel.A9Pro:
                    return CoolMainContent.switchModelA9;
                case eDevicemodel.A16:
                    return CoolMainContent.switchModelA16;
                default:
                    return CoolMainContent.switchModel;
            }
        }

        private void SetSwitchModel(eScreenModel model)
        {
            switch (CoolMainContent.DeviceModel)
            {
                case eDevicemodel.A9:
                case eDevicemodel.A9M:
                case eDevicemodel.A9Pro:
                    CoolMainContent.switchModelA9 = model;
                    break;
                case eDevicemodel.A16:
                    CoolMainContent.switchModelA16 = model;
                    break;
                default:
                    CoolMainContent.switchModel = model;
                    break;
            }
        }

        /// <summary>
        /// 下一个已启用的功能：数字激光、聚光灯、放大镜依次循环
        /// </summary>
        private eScreenModel NextSwitchModel(eScreenModel model)
        {
            // If the starting model is not in this order, IndexOf gives -1 and the search starts
            // at Digitallaser.
            eScreenModel[] order = { eScreenModel.Digitallaser, eScreenModel.Spotlight, eScreenModel.Magnifier };
            int index = Array.IndexOf(order, model);
            for (int i = 1; i <= order.Length; i++)
            {
                // Tries the following entries in turn and then the model itself; adding
                // order.Length keeps the sum non-negative. For example, from Spotlight with only
                // Digitallaser enabled, Magnifier is skipped and Digitallaser is returned.
                eScreenModel next = order[(index + i + order.Length) % order.Length];
                if (IsFunctionEnabled(next))
                    return next;
            }
            // Reached only when none of the three is enabled, which leaves the selection
            // unchanged.
            return model;
        }

        private bool IsFunctionEnabled(eScreenModel model)
        {
            // None and any other value count as disabled.
            switch (model)
            {
                case eScreenModel.Digitallaser: return CoolMainContent.bDlIsChecked;
                case eScreenModel.Spotlight: return CoolMainContent.bSpotlightIsChecked;
                case eScreenModel.Magnifier: return CoolMainContent.bMagnifierIsChecked;
                default: return false;
            }
        }

        /// <summary>
        /// 打开功能的遮罩窗口（先关闭已打开的）
        /// </summary>
        private void OpenScreenFunction(eScreenModel model)
        {
            // Closing first keeps at most one function window open, so a disabled model leaves
            // nothing open and screenModel at None.
            CloseScreenFunction();
            if (!IsFunctionEnabled(model))
                return;
            switch (model)
            {
                case eScreenModel.Digitallaser:
                    SettingManager.GetInstance().OpenLaserWindow();
                    break;
                case eScreenModel.Spotlight:
                    SettingManager.GetInstance().OpenFrmHighLight();
                    break;
                case eScreenModel.Magnifier:
                    SettingManager.GetInstance().OpenFrmZoom();
                    break;
            }
            // Set only after a window opened, so CloseScreenFunction knows which one to close.
            CoolMainContent.screenModel = model;
        }

        private void CloseScreenFunction()
        {
            // None closes no window, but the state is reset either way.
            switch (CoolMainContent.screenModel)
            {
                case eScreenModel.Digitallaser:
                    SettingManager.GetInstance().CloseLaserWindow();
                    break;
                case eScreenModel.Spotlight:
                    SettingManager.GetInstance().CloseFrmHighLight();
                    break;
                case eScreenModel.Magnifier:
                    SettingManager.GetInstance().CloseFrmZoom();
                    break;
            }
            CoolMainContent.screenModel = eScreenModel.None;
        }

        /// <summary>
        /// 放大（true）或缩小当前功能
        /// </summary>
        private void ScreenFunctionZoom(bool bPlus)
        {
            SettingManager manager = SettingManager.GetInstance();
            switch (CoolMainContent.screenModel)
            {
                case eScreenModel.Digitallaser:
                    if (bPlus) manager.LaserXWindowPlus(); else manager.LaserXWindowMinus();
                    break;
                case eScreenModel.Spotlight:
                    if (bPlus) manager.ShotWindowPlus(); else manager.ShotWindowMinus();
                    break;
                case eScreenModel.Magnifier:
                    if (bPlus) manager.ZoomWindowPlus(); else manager.ZoomWindowMinus();
                    break;
            }
        }

        /// <summary>
        /// 打开标记笔；bDown 为 true 时由设备长按画线
        /// </summary>
        private void OpenPen(bool bDown)
        {
            // The pen replaces any open screen function, and the device is told the pen is
            // enabled.
            CloseScreenFunction();
            SettingManager.GetInstance().OpenDrawWindow(bDown);
            SendDrawPenEnable(true);
        }

        private void ClosePen()
        {
            SettingManager.GetInstance().CloseDrawWindow();
            SendDrawPenEnable(false);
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
            // A visible window is just brought forward; otherwise the old one is closed and
            // rebuilt for the current model, so connecting a different model shows the right
            // teaching.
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
            // Each window type only receives names that parse as its own step enum, and events
            // that parse as none are ignored.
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

        #region 自定义按键
        /// <summary>
        /// The virtual key code is passed as a byte; casting Keys keeps plain key codes, since the
        /// modifier bits of Keys lie above the low byte.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, uint dwExtraInfo);
        private const uint KEYEVENTF_KEYUP = 0x0002;
        /// <summary>
        /// With this flag, a dwData of +120 scrolls one notch up and -120 one notch down.
        /// </summary>
        private const int MOUSEEVENTF_WHEEL = 0x0800;
        private const int WHEEL_DELTA = 120;

        /// <summary>
        /// 执行按键的自定义功能；未开启自定义按键时按默认翻页
        /// </summary>
        /// <param name="type">上键、下键</param>
        /// <param name="index">0-单击 1-双击 2-长按（与 UpKeyCustom、DownKeyCustom 中的顺序相同）</param>
        private void CustomKeyEvent(eCustomKeyType type, int index)
        {
            // While custom keys are off, fun stays Default and the key just pages up or down.
            eCustomKeyFun fun = eCustomKeyFun.Default;
            string shortcut = string.Empty;
            if (CoolMainContent.IsCustomKey)
            {
                //"单击,双击,长按"，每项为 功能名:快捷键
                string[] custom = Helper.RegistryHelper.GetValue(type == eCustomKeyType.Up ? "UpKeyCustom" : "DownKeyCustom").Split(',')[index].Split(':');
                // For example, "Default,None,CustomKey:LControlKey+C" with index 2 gives CustomKey
                // and the shortcut LControlKey+C. The name before ':' must be an eCustomKeyFun
                // member, or Enum.Parse throws.
                fun = (eCustomKeyFun)Enum.Parse(typeof(eCustomKeyFun), custom[0]);
                // Without a ':' the entry has no shortcut, and shortcut stays empty.
                if (custom.Length > 1)
                    shortcut = custom[1];
            }

            switch (fun)
            {
                case eCustomKeyFun.Default:
                    PressKeys(type == eCustomKeyType.Up ? System.Windows.Forms.Keys.PageUp : System.Windows.Forms.Keys.PageDown);
                    break;
                case eCustomKeyFun.None:
                    break;
                case eCustomKeyFun.BlankScreen:
                    // This only opens the black window, whereas the BlankScreen device key toggles
                    // it.
                    SettingManager.GetInstance().OpenBlackWindow();
                    break;
                case eCustomKeyFun.LastSong:
                    PressKeys(System.Windows.Forms.Keys.MediaPreviousTrack);
                    break;
                case eCustomKeyFun.NextSong:
                    PressKeys(System.Windows.Forms.Keys.MediaNextTrack);
                    break;
                case eCustomKeyFun.Back:
                    PressKeys(System.Windows.Forms.Keys.BrowserBack);
                    break;
                case eCustomKeyFun.Forward:
                    PressKeys(System.Windows.Forms.Keys.BrowserForward);
                    break;
                case eCustomKeyFun.ScrollUp:
                    WindowsApi.mouse_event(MOUSEEVENTF_WHEEL, 0, 0, WHEEL_DELTA, 0);
                    break;
                case eCustomKeyFun.ScrollDown:
                    WindowsApi.mouse_event(MOUSEEVENTF_WHEEL, 0, 0, -WHEEL_DELTA, 0);
                    break;
                case eCustomKeyFun.VolumeDown:
                    Helper.SimpleSoundControl.VolumeDown();
                    break;
                case eCustomKeyFun.VolumeUp:
                    Helper.SimpleSoundControl.VolumeUp();
                    break;
                case eCustomKeyFun.StartDemo:
                    //从头开始放映
                    PressKeys(System.Windows.Forms.Keys.F5);
                    break;
                case eCustomKeyFun.CustomKey:
                    //录制的组合键，如 LControlKey+LShiftKey+C
                    if (!string.IsNullOrEmpty(shortcut))
                        PressKeys(Array.ConvertAll(shortcut.Split('+'), k => (System.Windows.Forms.Keys)Enum.Parse(typeof(System.Windows.Forms.Keys), k)));
                    break;
            }
        }

        /// <summary>
        /// 模拟按键：依次按下，再反序弹起
        /// </summary>
        private static void PressKeys(params System.Windows.Forms.Keys[] keys)
        {
            // For example, Ctrl+Shift+C presses Ctrl, Shift, C and releases C, Shift, Ctrl, so the
            // modifiers stay held for the whole chord.
            foreach (System.Windows.Forms.Keys key in keys)
                keybd_event((byte)key, 0, 0, 0);
            for (int i = keys.Length - 1; i >= 0; i--)
                keybd_event((byte)keys[i], 0, KEYEVENTF_KEYUP, 0);
        }
        #endregion

        #region 提醒
        private void ShowTimerWindow()
        {
            // Opening the setter stops any running countdown, and CloseTimerWindow starts a new
            // one.
            reminderTimer?.Stop();
            if (setTimerWindow == null)
            {
                setTimerWindow = new SetTimerWindow();
                setTimerWindow.Show();
            }
            else
            {
                // An open setter is refreshed rather than a second one created.
                setTimerWindow.Update();
            }
        }

        public void SetReminderUp(int setup)
        {
            // Capped at 99 minutes: 97 plus 5 gives 99.
            CoolMainContent.nReminderTime = Math.Min(99, CoolMainContent.nReminderTime + setup);
        }

        public void SetReminderDown(int setup)
        {
            // Never below 1: 3 minus 5 gives 1, so the timer interval is never zero.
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
            // The reminder is switched on and sent to the device before the countdown starts.
            CoolMainContent.IsReminder = true;
            SendStateData(true);
            reminderTimer?.Stop();
            // The interval is nReminderTime in minutes, e.g. 10 fires after 10 minutes; any
            // earlier countdown was stopped just above.
            reminderTimer = new DispatcherTimer() { Interval = TimeSpan.FromMinutes(CoolMainContent.nReminderTime) };
            reminderTimer.Tick += (s, e) =>
            {
                // Stopped on the first tick so the reminder fires only once, after which the
                // device gets a bare Reminder command.
                reminderTimer.Stop();
                //提醒时间到，通知设备
                device.Send("Reminder");
            };
            reminderTimer.Start();
        }
        #endregion
    }
}
