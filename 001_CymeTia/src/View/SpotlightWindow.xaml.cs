/*
 * Dims the whole virtual desktop with a semi-opaque mask that has a circular hole around the
 * cursor, like a spotlight. The mask's clip is a rectangle with an ellipse removed, and moving the
 * ellipse's centre to the cursor moves the hole. The window covers all screens, does not take
 * focus, and installs a keyboard hook plus eight global hotkeys. Any click, hotkey, hooked key
 * with flag 0 or key press closes it and resets the shared screen mode. The hook and hotkeys are
 * released in Closing, and the spotlight size is written back to shared settings on Unload.
 */
using CymeTia.Common;
using APSla = CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Model;
using System;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace CymeTia.View
{
    public partial class SpotlightWindow : Window
    {
        
        MousePosition mp;
        Point p = new Point();
        DispatcherTimer dShotRefreshTimer;
        bool isMove = false;
        double dShotMaskOpacity = 0.75;
        /// <summary>
        /// Radius of the spotlight hole in WPF units, so the hole is twice this wide; Loaded
        /// replaces it with the shared setting.
        /// </summary>
        double dShotSize = 180;
        double dShotStep = 1;
        /// <summary>
        /// rg is the full window, eg the hole, and cg is rg minus eg; they stay live because cg is
        /// the mask's clip.
        /// </summary>
        RectangleGeometry rg = new RectangleGeometry();
        CombinedGeometry cg = new CombinedGeometry();
        EllipseGeometry eg = new EllipseGeometry();
        double zoomSize = 1;

        int hotkeyEsc;
        int hotkeyUp;
        int hotkeyDown;
        int hotkeyBackSpace;
        int hotkeyEnter;
        int hotkeySpace;
        int hotkeyLeft;
        int hotkeyRight;
        KeyboardHook _keyboardHook;
        static double dpixRatio;
        public SpotlightWindow()
        {
            InitializeComponent();
            using (var g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero))
                dpixRatio = g.DpiX / 96f;
            // The hook is installed before the window is shown, and Closing uninstalls it again.
            _keyboardHook = new KeyboardHook();
            _keyboardHook.SetHookCallBack(NewKeyPress);
            _keyboardHook.InstallHook();
        }

        private void NewKeyPress(KeyboardHook.HookStruct param, int flag, out bool handle)
        {
            // Set for every key, whatever the flag.
            handle = true;
            if (flag == 0)
            {
                _keyboardHook.UninstallHook();
                APSla.CoolMainContent.screenModel = eScreenModel.None;
                // Close runs on the UI thread through the dispatcher, from a separate thread, so
                // the hook callback returns without waiting for the window to close.
                new Thread(() =>
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => { Close(); }));
                }).Start();
            }
        }

        private void WindowShot_Loaded(object sender, RoutedEventArgs e)
        {
            // Spans every monitor; VirtualScreenLeft and Top can be negative when a screen sits
            // left of or above the primary one.
            Width=SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            Top = SystemParameters.VirtualScreenTop;
            Left = SystemParameters.VirtualScreenLeft;
            // Needs the window handle, which exists by Loaded.
            SetWindowNoFocus();
            RegisterHotKey();
            dShotSize = APSla.CoolMainContent.sSize;
            dShotMaskOpacity = APSla.CoolMainContent.SpotlightOpacity;
            if (!APSla.CoolMainContent.sCursor)
            {
                // An alpha of 1 keeps the layered window hit-testable, so it still gets the clicks
                // that close it, while being nearly invisible.
                Background = (SolidColorBrush)new BrushConverter().ConvertFrom("#01000000");
                Mouse.OverrideCursor = System.Windows.Input.Cursors.None;
            }
            rg.Rect = new Rect(0, 0, Width, Height);
            eg.RadiusX = dShotSize;
            eg.RadiusY = dShotSize;
            cg.Geometry1 = rg;
            // Exclude cuts the ellipse out of the rectangle, so the mask covers everything except
            // the circle; for example, a size of 180 leaves a 360-unit-wide clear disc.
            cg.GeometryCombineMode = GeometryCombineMode.Exclude;
            cg.Geometry2 = eg;
            GridShotMask.Opacity = dShotMaskOpacity;
            GridShotMask.Clip = cg;
            // Centres the hole on the cursor at once, so it does not appear at the origin first.
            RefreshShotLight();
            dShotRefreshTimer = new DispatcherTimer();
            dShotRefreshTimer.Tick += ShotRefreshTimer_Tick;
            // The timer is created here but not started in this method.
            dShotRefreshTimer.Interval=TimeSpan.FromMilliseconds(1);
        }

        private void WindowShot_Unloaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;
            dShotRefreshTimer.Stop();
            // Keeps any size change from the arrow methods for the next spotlight.
            APSla.CoolMainContent.sSize = dShotSize;
        }

        private void WindowShot_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The hook and the hotkeys are system-wide, so they are released however the window
            // closes: by a hooked key, a hotkey, a click or KeyDown.
            _keyboardHook.UninstallHook();
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyUp, hotkeyDown, hotkeyBackSpace, hotkeyEnter, hotkeySpace, hotkeyLeft, hotkeyRight);
            GC.Collect();
        }
        
        private void ShotRefreshTimer_Tick(object sender, EventArgs e)
        {
          //new-获取鼠标坐标
          mp = MouseConfig.GetMousePosition();

            // Cursor pixels are divided by the zoom value into WPF units and then made
            // window-relative; for example, X 1500 at zoom 1.5 gives 1000, and with Left at -1280
            // the centre is at 2280.
            p.X = mp.X / APSla.CoolMainContent.dResolutionZoomValue - Left;
            p.Y = mp.Y / APSla.CoolMainContent.dResolutionZoomValue - Top;
            eg.Center = p;
        }

        private void RefreshShotLight() 
        {
            //new-获取鼠标坐标
            mp = MouseConfig.GetMousePosition();

            p.X = mp.X / APSla.CoolMainContent.dResolutionZoomValue- Left;
            p.Y = mp.Y / APSla.CoolMainContent.dResolutionZoomValue- Top;
            eg.Center = p;
        }

        private void SetWindowNoFocus()
        {
            IntPtr hwnd = new WindowInteropHelper(this).Handle;
            const int GWL_EXSTYLE = -20;
            const int WS_EX_NOACTIVATE = 0x08000000;
            // Added to the current extended style, which keeps WS_EX_LAYERED (AllowsTransparency)
            // and WS_EX_TOPMOST.
            IntPtr dwNewLong = (IntPtr)(WindowsApi.GetWindowLong(hwnd, GWL_EXSTYLE) | WS_EX_NOACTIVATE);
            WindowsApi.SetWindowLong(hwnd, GWL_EXSTYLE, dwNewLong);
        }

        private void RegisterHotKey()
        {
            var helper = new WindowInteropHelper(this);
            // The hook routes WM_HOTKEY and mouse messages for this window to WndProc.
            HwndSource.FromHwnd(helper.Handle).AddHook(new HwndSourceHook(WndProc));
            //注册热键：ESC
            hotkeyEsc = WindowsHotKey.GlobalAddAtom("ShotEsc");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Escape);
            //注册热键：↑
            hotkeyUp = WindowsHotKey.GlobalAddAtom("ShotUp");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyUp, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Up);
            //注册热键：↓
            hotkeyDown = WindowsHotKey.GlobalAddAtom("ShotDown");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyDown, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Down);
            //注册热键：BACKSPACE
            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("ShotBackSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyBackSpace, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Back);
            //注册热键：ENTER
            hotkeyEnter = WindowsHotKey.GlobalAddAtom("ShotEnter");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Enter);
            //注册热键：SPACE
            hotkeySpace = WindowsHotKey.GlobalAddAtom("ShotSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Space);
            //注册热键：←
            hotkeyLeft = WindowsHotKey.GlobalAddAtom("ShotLeft");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyLeft, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Left);
            //注册热键：→
            hotkeyRight = WindowsHotKey.GlobalAddAtom("ShotRight");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyRight, WindowsHotKey.KeyModifiers.None, (int)System.Windows.Forms.Keys.Right);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WindowsHotKey.WM_LBUTTONDOWN:
                case WindowsHotKey.WM_RBUTTONDOWN:
                // A left, right or middle press anywhere on the mask closes it.
                case 0x0207: // WM_MBUTTONDOWN
                    Close();
                    APSla.CoolMainContent.screenModel = eScreenModel.None;
                    break;
                // Every registered hotkey closes the window in the same way. The message is marked
                // handled, but the return value is always zero.
                case WindowsHotKey.WM_HOTKEY:
                    int sid = wParam.ToInt32();
                    APSla.CoolMainContent.screenModel = eScreenModel.None;
                    Close();
                    handled = true;
                    break;
            }
            return IntPtr.Zero;
        }

        public void ShotWindowPlus() //↑
        {
            // The radius grows by one step per call and stops once it reaches half the window
            // height, for example 540 on a 1080-unit-high desktop.
            if (dShotSize >= Height / 2) return;
            dShotSize += dShotStep;
            eg.RadiusX = dShotSize;
            eg.RadiusY = dShotSize;
        }

        public void ShotWindowMinus() //↓
        {
            // The lower limit is a radius of 110; it is checked before subtracting, so with a step
            // of 1 the radius stops exactly at 110.
            if (dShotSize <= 110) return;
            dShotSize -= dShotStep;
            eg.RadiusX = dShotSize;
            eg.RadiusY = dShotSize;
        }

        public void ShotWindowMove()
        {
          //new-获取鼠标坐标
          mp = MouseConfig.GetMousePosition();

            p.X = mp.X / APSla.CoolMainContent.dResolutionZoomValue - Left;
            p.Y = mp.Y / APSla.CoolMainContent.dResolutionZoomValue - Top;
            eg.Center = p;
        }

        public void ShotTimerStart()
        {
        }

        public void ShotTimerStop()
        {
            // Stops the refresh timer; Unloaded stops it too.
            dShotRefreshTimer.Stop();
        }

        private void WindowShot_KeyDown(object sender, KeyEventArgs e)
        {
            // Any key that reaches the window closes it.
            APSla.CoolMainContent.screenModel = eScreenModel.None;
            Close();
        }
    }
}
