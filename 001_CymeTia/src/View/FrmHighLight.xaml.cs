/*
 * Shows a dimmed overlay window with a transparent spotlight hole that follows the mouse or a
 * touch point, and several of these windows can exist, told apart by display id. The constructor
 * sizes the window to one display, or to the whole virtual screen when there is a single monitor.
 * On load it registers global hotkeys and reads the spotlight size, opacity and cursor settings
 * from the shared APSla.CoolMainContent state. Pointer and touch handlers rebuild border.Clip
 * through EllipseClip. The exit paths set screenModel to None and ask SettingManager to close the
 * window, after which Closing unregisters the hotkeys and Unloaded saves the size.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using CymeTia.Common;
using APSla = CymeTia.Common.APSla;
using CymeTia.Helper.Screen;

namespace CymeTia.View
{
    /// <summary>
    /// FrmHighLight.xaml 的交互逻辑
    /// </summary>
    public partial class FrmHighLight : Window, INotifyPropertyChanged
    {
        #region "定义私有变量"
        /// <summary>
        /// Used only in NewKeyPress, which uninstalls it on the first key-down.
        /// </summary>
        private KeyboardHook _keyboardHook;

        /// <summary>
        /// Each id comes from GlobalAddAtom and serves as the RegisterHotKey id. WndProc compares
        /// it with the WM_HOTKEY wParam, and all eight ids are unregistered in thisWindow_Closing.
        /// </summary>
        private int hotkeyEsc;
        private int hotkeyUp;
        private int hotkeyDown;
        private int hotkeyBackSpace;
        private int hotkeyEnter;
        private int hotkeySpace;
        private int hotkeyLeft;
        private int hotkeyRight;

        private Point prePoint = new Point(-1, -1);		//上一个坐标点
        /// <summary>
        /// Radius of the hole in WPF units. It is replaced by sSize on load and kept between 110
        /// and Height/2 by ShotWindowMinus/ShotWindowPlus.
        /// </summary>
        private double dShotSize = 180;// 半径
        /// <summary>
        /// Amount added or removed by each ShotWindowPlus or ShotWindowMinus call.
        /// </summary>
        private double dShotStep = 1;

        public DisplayInfo _DisplayInfo;

        //鼠标是否点击追光
        private bool isMove = false;

        #endregion

        #region "定义窗体属性"
        private double _backgroundOpacity = 0.75;

        public double BackgroundOpacity
        {
            get { return _backgroundOpacity; }
            set
            {
                _backgroundOpacity = value;
                // Maps an opacity of 0 to 1 onto the alpha byte of a black brush, so the default
                // 0.75 gives (byte)191.25 = 191.
                border.Background = new SolidColorBrush(Color.FromArgb((byte)(255 * value), 0, 0, 0));
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        public FrmHighLight(DisplayInfo displayinfo)
        {
            InitializeComponent();

            _DisplayInfo = displayinfo;

            // With several monitors the window covers only the given display. Otherwise it spans
            // the virtual screen, whose SystemParameters values are already in WPF units.
            if (System.Windows.Forms.Screen.AllScreens.Length > 1)
            {
                UpdateScreenWindow(displayinfo, true);
            }
            else
            {
                Width = SystemParameters.VirtualScreenWidth;
                Height = SystemParameters.VirtualScreenHeight;
                Top = SystemParameters.VirtualScreenTop;
                Left = SystemParameters.VirtualScreenLeft;
            }
        }

        public void UpdateScreenWindow(DisplayInfo displayinfo, bool bInitWindow = false)
        {
            // Skips the work when the id and the rectangle are unchanged. bInitWindow forces the
            // update because the constructor has already stored the same DisplayInfo in
            // _DisplayInfo.
            if (!bInitWindow && displayinfo.dwId == _DisplayInfo.dwId && displayinfo.rcScreen.X == _DisplayInfo.rcScreen.X && displayinfo.rcScreen.Y == _DisplayInfo.rcScreen.Y && displayinfo.rcScreen.Right == _DisplayInfo.rcScreen.Right && displayinfo.rcScreen.Bottom == _DisplayInfo.rcScreen.Bottom)
            {
                return;
            }
            _DisplayInfo = displayinfo;

            // rcScreen is in pixels and WPF positions use 96-DPI units, so the values are scaled
            // by the desktop DPI. For example, DpiX 144 gives 0.667, which turns a 1920-pixel-wide
            // display into 1280 units.
            var graphics = System.Drawing.Graphics.FromHwnd(IntPtr.Zero);
            double scale = 96 / graphics.DpiX;
            graphics.Dispose();
            Left = displayinfo.rcScreen.X * scale;
            Top = displayinfo.rcScreen.Y * scale;
            Width = displayinfo.rcScreen.Width * scale;
            Height = displayinfo.rcScreen.Height * scale;

            // A radius of 0 cuts no hole, so the whole window stays dimmed until the pointer
            // enters or a touch lands.
            border.Clip = EllipseClip(new Point(_DisplayInfo.rcScreen.Width / 2, _DisplayInfo.rcScreen.Height / 2), 0);
        }
        /// <summary>
        /// 新按键处理
        /// </summary>
        /// <param name="param"></param>
        /// <param name="flag">0-按下 1-弹起</param>
        /// <param name="handle">是否拦截消息继续通知后续程序</param>
        private void NewKeyPress(KeyboardHook.HookStruct param, int flag, out bool handle)
        {
            // Setting handle to true swallows every key.
            handle = true;
            //如果处理消息需要同步调用,不能写在此方法中,否则会影响键盘或鼠标的性能,导致系统卡顿
            if (flag == 0)
            {
                // On key-down the hook is removed first. Closing is then marshalled onto the UI
                // dispatcher from a new thread, so the hook callback returns without waiting for
                // the close.
                _keyboardHook.UninstallHook();
                APSla.CoolMainContent.screenModel = eScreenModel.None;

                new System.Threading.Thread(() =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SettingManager.GetInstance().CloseFrmHighLight();
                    }));
                })
                .Start();
            }
        }
        /// <summary>
        /// Any key that reaches the window while it has focus ends the spotlight.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            APSla.CoolMainContent.screenModel = eScreenModel.None;
            SettingManager.GetInstance().CloseFrmHighLight();
        }

        #region "初始化窗口"
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Hotkey registration needs the window handle, which exists by the time Loaded fires.
            RegisterHotKey();
            dShotSize = APSla.CoolMainContent.sSize;
            BackgroundOpacity = APSla.CoolMainContent.SpotlightOpacity;
            // The cursor is hidden unless sCursor is set, and Unloaded restores it.
            if (!APSla.CoolMainContent.sCursor) Mouse.OverrideCursor = Cursors.None;
        }
        private void RegisterHotKey()
        {
            var helper = new WindowInteropHelper(this);
            HwndSource source = HwndSource.FromHwnd(helper.Handle);
            // WndProc is attached before registration so that WM_HOTKEY messages reach it.
            source.AddHook(WndProc);
            hotkeyEsc = WindowsHotKey.GlobalAddAtom("ShotEsc");
            // The last argument is the Windows virtual-key code: 27 Esc, 38 Up, 40 Down, 8
            // Backspace, 13 Enter, 32 Space, 37 Left, 39 Right.
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, 27);
            hotkeyUp = WindowsHotKey.GlobalAddAtom("ShotUp");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyUp, WindowsHotKey.KeyModifiers.None, 38);
            hotkeyDown = WindowsHotKey.GlobalAddAtom("ShotDown");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyDown, WindowsHotKey.KeyModifiers.None, 40);

            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("ShotBackSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyBackSpace,WindowsHotKey.KeyModifiers.None, 8);
            hotkeyEnter = WindowsHotKey.GlobalAddAtom("ShotEnter");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, 13);
            hotkeySpace = WindowsHotKey.GlobalAddAtom("ShotSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, 32);

            hotkeyLeft = WindowsHotKey.GlobalAddAtom("ShotLeft");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyLeft, WindowsHotKey.KeyModifiers.None, 37);
            hotkeyRight = WindowsHotKey.GlobalAddAtom("ShotRight");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyRight, WindowsHotKey.KeyModifiers.None, 39);
        }
        IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // A left, right or middle click closes the spotlight, except on the listed device
                // models, where clicks leave it open.
                case WindowsHotKey.WM_LBUTTONDOWN://鼠标左键按下
                case 516://WM_RBUTTONDOWN: 右键按下
                case 519://WM_MBUTTONDOWN: 滚轮按下
                    //以下型号点击鼠标不关闭追光
                    if (APSla.CoolMainContent.DeviceModel != eDevicemodel.A9 &&
                        APSla.CoolMainContent.DeviceModel != eDevicemodel.A9Pro &&
                        APSla.CoolMainContent.DeviceModel != eDevicemodel.A20C &&
                        APSla.CoolMainContent.DeviceModel != eDevicemodel.A20T &&
                        APSla.CoolMainContent.DeviceModel != eDevicemodel.A31 &&
                        APSla.CoolMainContent.DeviceModel != eDevicemodel.A32_1 &&
                        APSla.CoolMainContent.DeviceModel != eDevicemodel.A32_2)
                    {
                        SettingManager.GetInstance().CloseFrmHighLight();
                        APSla.CoolMainContent.screenModel= eScreenModel.None;
                    }

                    break;
                case WindowsHotKey.WM_HOTKEY:
                    int sid = wParam.ToInt32();
                    // Only Backspace, Enter and Space close the window. The other five registered
                    // keys are marked handled here with no other action.
                    if (sid == hotkeyBackSpace || sid == hotkeyEnter || sid == hotkeySpace)
                    {//退出
                        APSla.CoolMainContent.screenModel = eScreenModel.None;
                        SettingManager.GetInstance().CloseFrmHighLight();
                    }
                    handled = true;
                    break;
            }
            return IntPtr.Zero;
        }
        #endregion
        private PathGeometry EllipseClip(Point pt, double size)
        {
            // Width and Height are set in the constructor, before layout gives ActualWidth and
            // ActualHeight a value.
            RectangleGeometry r1 = new RectangleGeometry(new Rect(new System.Windows.Size(this.Width, this.Height)));
            // bSpotlightShape false gives a circle of radius size. True gives a square of side
            // 2×size with corners rounded by 10. For example, pt (500,300) with size 180 gives the
            // rectangle 320,120,360,360.
            Geometry r2 = null;
            if (!APSla.CoolMainContent.bSpotlightShape)
            {
                r2 = new EllipseGeometry(new Point(pt.X, pt.Y), size, size);
            }
            else
            {
                r2 = new RectangleGeometry(new Rect(pt.X - size, pt.Y - size, size * 2, size * 2), 10, 10);
            }
            // Exclude subtracts the shape from the window-sized rectangle, so the border is drawn
            // everywhere except the hole.
            return Geometry.Combine(r1, r2, GeometryCombineMode.Exclude, null);
        }
        public void ShotWindowMove()
        {
            // Ignores movement until RootView_MouseEnter or thisWindow_TouchDown has set isMove.
            if (!isMove) return;
            Point pt = Mouse.GetPosition(this);
            border.Clip = EllipseClip(pt, dShotSize);
        }
        public void ShotWindowPlus()
        {
            // Growth stops once the radius reaches half the window height, for example 540 on a
            // 1080-unit-high window.
            if (dShotSize >= Height / 2) return;
            dShotSize = dShotSize + dShotStep;
            Point pt = Mouse.GetPosition(this);
            border.Clip = EllipseClip(pt, dShotSize);
        }
        public void ShotWindowMinus()
        {
            // Shrinking stops at a radius of 110.
            if (dShotSize <= 110) return;
            dShotSize = dShotSize - dShotStep;
            Point pt = Mouse.GetPosition(this);
            border.Clip = EllipseClip(pt, dShotSize);
        }

        private void thisWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;
            // Stores the final radius in shared state so that the next spotlight window starts at
            // the same size.
            APSla.CoolMainContent.sSize = dShotSize;
        }

        /// <summary>
        /// Unregisters the hotkeys while the window handle still exists.
        /// </summary>
        private void thisWindow_Closing(object sender, CancelEventArgs e)
        {
            //注销热键
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyUp, hotkeyDown, hotkeyBackSpace, hotkeyEnter, hotkeySpace, hotkeyLeft, hotkeyRight);
        }

        /// <summary>
        /// 使聚光灯内的高亮区域变为0
        /// </summary>
        public void HideHighLightEllipses()
        {
            // Redraws the clip around the current pointer position with radius 0, leaving the
            // whole window dimmed.
            Point pt = Mouse.GetPosition(this);
            border.Clip = EllipseClip(pt, 0);
        }

        /// <summary>
        /// 鼠标进入时重绘追光界面，适配追光夹在农些界面之间的情况
        /// </summary>
        private void RootView_MouseEnter(object sender, MouseEventArgs e)
        {
            // Draws the hole at once on entry and then asks SettingManager to hide the highlight
            // in the windows with other display ids, so only the window under the pointer shows a
            // hole.
            isMove = true;
            Point pt = Mouse.GetPosition(this);
            border.Clip = EllipseClip(pt, dShotSize);

            //隐藏其他聚光灯窗体高亮
            SettingManager.GetInstance().HideOtherHighLightById(_DisplayInfo.dwId);
        }
        private void RootView_MouseLeave(object sender, MouseEventArgs e)
        {
            // Freezes the hole where it is until the pointer comes back.
            isMove = false;
        }
        private void RootView_MouseMove(object sender, MouseEventArgs e)
        {
            // Mouse tracking is limited to certain device models. The A9, A9M and A9Pro need
            // bFlyMouse set, while the A20C, A20T, A31, A81 and the A32 variants track without it.
            if (APSla.CoolMainContent.bFlyMouse && (APSla.CoolMainContent.DeviceModel == eDevicemodel.A9 ||
                APSla.CoolMainContent.DeviceModel == eDevicemodel.A9M || APSla.CoolMainContent.DeviceModel == eDevicemodel.A9Pro)) ShotWindowMove();
            else if (APSla.CoolMainContent.DeviceModel == eDevicemodel.A20C ||
                APSla.CoolMainContent.DeviceModel == eDevicemodel.A20T ||
                APSla.CoolMainContent.DeviceModel == eDevicemodel.A31 ||
                APSla.CoolMainContent.DeviceModel == eDevicemodel.A81 ||
                APSla.CoolMainContent.DeviceModel == eDevicemodel.A32_1 ||
                APSla.CoolMainContent.DeviceModel == eDevicemodel.A32_2) ShotWindowMove();
        }

        private void thisWindow_TouchMove(object sender, TouchEventArgs e)
        {
            // Only the A32_2 model follows touch movement. On other models the hole stays where
            // thisWindow_TouchDown placed it.
            if (APSla.CoolMainContent.DeviceModel == eDevicemodel.A32_2) // 阅读笔A32 追光功能修改
            {
                if (!isMove) return;

                TouchPoint arg = e.GetTouchPoint(this);
                border.Clip = EllipseClip(new Point(arg.Position.X, arg.Position.Y), dShotSize);
            }
        }

        private void thisWindow_TouchDown(object sender, TouchEventArgs e)
        {
            // Touch-down works for any model: it enables tracking, places the hole at the touch
            // point and hides the other windows' highlights.
            isMove = true;
            TouchPoint arg = e.GetTouchPoint(this);
            border.Clip = EllipseClip(new Point(arg.Position.X, arg.Position.Y), dShotSize);
            //隐藏其他聚光灯窗体高亮
            SettingManager.GetInstance().HideOtherHighLightById(_DisplayInfo.dwId);
        }

        private void thisWindow_TouchUp(object sender, TouchEventArgs e)
        {
            // Stops tracking so that later moves do not redraw the hole.
            isMove = false;
        }
    }
}
