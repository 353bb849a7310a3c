/*
 * Covers one display with a window whose canvas shows a round laser-pointer dot in place of the
 * system cursor. UpdateScreenWindow places and sizes the window from the DisplayInfo pixel
 * rectangle, scaled to device-independent units. Once the window is loaded, it is made
 * non-activating, eight keys are registered as global hotkeys that WndProc receives, and the dot
 * takes its size, colour and opacity from CoolMainContent. Mouse moves, touch moves and the public
 * Plus/Minus calls keep the dot centred on the pointer by offsetting it by half its size. Mouse
 * clicks on the models not listed in WndProc, and seven of the hotkeys, end laser mode through
 * SettingManager and the main window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CymeTia.Common;
using CymeTia.Common.APSla;
using System.Windows.Interop;
using System.Windows.Input;
using Point = System.Windows.Point;
using System.Windows.Media;
using System.Windows.Media.Effects;
using CymeTia.Helper.Screen;

namespace CymeTia.View
{
	/// <summary>
	/// LaserWindow.xaml 的交互逻辑
	/// </summary>
	public partial class LaserWindow : Window
    {
        /// <summary>
        /// Diameter of the dot in device-independent units. Loaded reads it from
        /// CoolMainContent.lSize and Unloaded writes it back, so a later window starts at the same
        /// size.
        /// </summary>
        double dLaserSize; //激光笔大小
        /// <summary>
        /// Kept at half of dLaserSize by every method that sets it. It is subtracted from a pointer
        /// position to get the dot's top-left corner, so the dot is centred: size 40 with the
        /// pointer at (100,50) puts the dot at (80,30).
        /// </summary>
        double dLaserFactor; //激光笔大小系数
        double dLaserStep = 1.0; //鼠标滚轮变化大小
        Point laserP; //激光笔的位置
        /// <summary>
        /// Atom ids from GlobalAddAtom, used both as hotkey ids when registering and as the values
        /// WndProc compares with WM_HOTKEY's wParam. Closing unregisters all eight.
        /// </summary>
        int hotkeyEsc;
        int hotkeyUp;
        int hotkeyDown;
        int hotkeyBackSpace;
        int hotkeyEnter;
        int hotkeySpace;
        int hotkeyLeft;
        int hotkeyRight;

        public DisplayInfo _DisplayInfo;
        /// <summary>
        /// Factor from physical pixels to WPF units, 96 divided by the DPI. At 144 DPI it is 0.667,
        /// so a screen 1920 pixels wide becomes a window 1280 units wide.
        /// </summary>
        double dpixRatio;

        public LaserWindow(DisplayInfo displayinfo)
		{
			InitializeComponent();
            UpdateScreenWindow(displayinfo,true);
        }

        /// <summary>
        /// Moves and resizes the window to cover the display's rectangle, converting all four pixel
        /// values with one DPI factor read from a Graphics created for the desktop.
        /// </summary>
        public void UpdateScreenWindow(DisplayInfo displayinfo,bool bInitWindow =false)
        {
            _DisplayInfo = displayinfo;

             using (var g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                 dpixRatio = 96.0 / g.DpiX;
            this.Left = displayinfo.rcScreen.X *dpixRatio;
            this.Top = displayinfo.rcScreen.Y*dpixRatio; ;
            this.Width = displayinfo.rcScreen.Width*dpixRatio;
            this.Height = displayinfo.rcScreen.Height*dpixRatio;
            this.EllipseLaser.Visibility = Visibility.Visible;
        }


        #region LaserWindow基本函数

        /// <summary>
        /// Runs after the window has a native handle, which both the style change and the hotkey
        /// registration use.
        /// </summary>
        private void LaserXWindow_Loaded(object sender, RoutedEventArgs e)
        {
            //窗口不获取焦点
            SetWindowNoFocus();
            //注册热键
            RegisterHotKey();
            //设置激光笔大小
            dLaserSize = CoolMainContent.lSize;
            dLaserFactor = dLaserSize / 2.0;
            //激光笔初始化
            this.EllipseLaser.Width = dLaserSize;
            this.EllipseLaser.Height = dLaserSize;
            this.EllipseLaser.Fill = CoolMainContent.DlColor;
            this.EllipseLaser.Fill.Opacity = CoolMainContent.DlOpacity;
            //隐藏系统鼠标
            Mouse.OverrideCursor = Cursors.None;
            //设置激光笔的位置：屏幕坐标减去窗口左上角即为画布坐标
            laserP.X = System.Windows.Forms.Cursor.Position.X*dpixRatio - this.Left;
            laserP.Y = System.Windows.Forms.Cursor.Position.Y * dpixRatio - this.Top;
            Canvas.SetLeft(this.EllipseLaser, (laserP.X - dLaserFactor));
            Canvas.SetTop(this.EllipseLaser, (laserP.Y - dLaserFactor));
        }

        private void LaserXWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            //恢复系统鼠标
            Mouse.OverrideCursor = null;
            //保存激光笔的大小
            CoolMainContent.lSize = dLaserSize;
        }

        /// <summary>
        /// Unregisters through the window handle while it still exists, using the same ids that
        /// RegisterHotKey stored.
        /// </summary>
        private void LaserXWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //注销热键
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyUp, hotkeyDown, hotkeyBackSpace, hotkeyEnter, hotkeySpace, hotkeyLeft, hotkeyRight);
            GC.Collect();
        }
        /// <summary>
        /// Replaces only the brush; opacity is set on the brush in Loaded.
        /// </summary>
        public void UpdateColor()
        {
            this.EllipseLaser.Fill = CoolMainContent.DlColor;
        }

        /// <summary>
        /// The dot follows the pointer only when DeviceModel has the enum's zero value or keyValue
        /// is 10 or 6; otherwise it stays where it was. GetPosition is already relative to this
        /// window, so no DPI scaling is applied here.
        /// </summary>
        private void LaserXWindow_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (CoolMainContent.DeviceModel == 0 || CoolMainContent.keyValue == 10 || CoolMainContent.keyValue == 6)
            {
                EllipseLaser.Visibility = Visibility.Visible;
                laserP = Mouse.GetPosition(this);
                Canvas.SetLeft(this.EllipseLaser, (laserP.X - dLaserFactor));
                Canvas.SetTop(this.EllipseLaser, (laserP.Y - dLaserFactor));
            }
        }

        private void SetWindowNoFocus()
        {
            var hwnd = (new WindowInteropHelper(this)).Handle;
            //设置窗口无焦点 (GWL_EXSTYLE, WS_EX_NOACTIVATE)
            WindowsApi.SetWindowLong(hwnd, -20, (IntPtr)(WindowsApi.GetWindowLong(hwnd, -20) | 0x08000000));
        }

        /// <summary>
        /// WndProc is hooked into this window's message loop first, so that the WM_HOTKEY messages
        /// for the keys registered below reach it. While they are registered, these keys go to this
        /// window instead of other applications.
        /// </summary>
        private void RegisterHotKey()
		{
			WindowInteropHelper wih = new WindowInteropHelper(this);
            HwndSource hitHwndSource = HwndSource.FromHwnd(wih.Handle);
            hitHwndSource.AddHook(WndProc);

            //ESC
            hotkeyEsc = WindowsHotKey.GlobalAddAtom("LaserEsc");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, 27);

            //方向键Up
            hotkeyUp = WindowsHotKey.GlobalAddAtom("LaserUp");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyUp, WindowsHotKey.KeyModifiers.None, 38);

            //方向键Down
            hotkeyDown = WindowsHotKey.GlobalAddAtom("LaserDown");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyDown, WindowsHotKey.KeyModifiers.None, 40);

            //BackSpace
            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("LaserBackSpace");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyBackSpace, WindowsHotKey.KeyModifiers.None, 8);

            //Enter
            hotkeyEnter = WindowsHotKey.GlobalAddAtom("LaserEnter");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, 13);

            //Space
            hotkeySpace = WindowsHotKey.GlobalAddAtom("LaserSpace");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, 32);

            //方向键left
            hotkeyLeft = WindowsHotKey.GlobalAddAtom("LaserLeft");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyLeft, WindowsHotKey.KeyModifiers.None, 37);

            //方向键right
            hotkeyRight = WindowsHotKey.GlobalAddAtom("LaserRight");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyRight, WindowsHotKey.KeyModifiers.None, 39);
        }

        

        /// <summary>
        /// While the window is hidden, nothing is handled and handled stays false, so normal
        /// processing continues.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (this.Visibility == Visibility.Hidden)
            {
                return IntPtr.Zero;
            }
            switch (msg)
            {
                // A left, right or middle button press ends laser mode, except on the six models
                // listed. The screen mode is reset, SettingManager closes the window and the main
                // window disables the draw pen. handled is left false, so WPF still sees the
                // click.
                case WindowsHotKey.WM_LBUTTONDOWN:
                case WindowsHotKey.WM_RBUTTONDOWN:
                case 0x0207: //WM_MBUTTONDOWN
                    //Pan&Zoom
                    if (CoolMainContent.DeviceModel != eDevicemodel.A9 && CoolMainContent.DeviceModel != eDevicemodel.A20C &&
                        CoolMainContent.DeviceModel != eDevicemodel.A20T && CoolMainContent.DeviceModel != eDevicemodel.A31 &&
                        CoolMainContent.DeviceModel != eDevicemodel.A32_1 && CoolMainContent.DeviceModel != eDevicemodel.A32_2)
                    {
                        CoolMainContent.screenModel = eScreenModel.None;
                        SettingManager.GetInstance().CloseLaserWindow();
                        MainWindow mainWin = (MainWindow)App.Current.MainWindow;
                        mainWin.SendDrawPenEnable(false);
                    }
                    break;
                case WindowsHotKey.WM_HOTKEY:
                    // wParam carries the id of the hotkey that fired. Seven of the eight keys end
                    // laser mode the same way a click does; Esc is not among them. Every hotkey
                    // message, Esc included, is marked handled.
                    int iHotValue = wParam.ToInt32();
                    if (iHotValue == hotkeyBackSpace || iHotValue == hotkeyEnter || iHotValue == hotkeySpace
                        || iHotValue == hotkeyLeft || iHotValue == hotkeyRight || iHotValue == hotkeyUp || iHotValue == hotkeyDown)
                    {
                        CoolMainContent.screenModel = eScreenModel.None;                      
                        SettingManager.GetInstance().CloseLaserWindow();
                        MainWindow mainWin = (MainWindow)App.Current.MainWindow;
                        mainWin.SendDrawPenEnable(false);
                    }
                    handled = true;
                    break;
                default:
                    break;
            }
            return IntPtr.Zero;
        }


        #endregion


        #region 外部调用函数

        /// <summary>
        /// Grows the dot by dLaserStep, up to half the window height, and centres it again on the
        /// current pointer. At a Height of 720, a dot of 359 grows to 360, and later calls return
        /// at once.
        /// </summary>
        public void LaserXWindowPlus()
        {
            if (dLaserSize >= (this.Height / 2.0))
            {//最大值为当前屏幕高度的一半
                return;
            }
            dLaserSize = dLaserSize + dLaserStep;
            dLaserFactor = dLaserSize / 2.0;
            EllipseLaser.Width = dLaserSize;
            EllipseLaser.Height = dLaserSize;
            laserP = Mouse.GetPosition(this);
            Canvas.SetLeft(this.EllipseLaser, (laserP.X - dLaserFactor));
            Canvas.SetTop(this.EllipseLaser, (laserP.Y - dLaserFactor));
            EllipseLaser.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Shrinks the dot by dLaserStep and stops once the size is 10 or less. A size of 10.5
        /// still shrinks once, to 9.5.
        /// </summary>
        public void LaserXWindowMinus()
        {
            if (dLaserSize <= 10.0)
            {//最小值为10
                return;
            }
            dLaserSize = dLaserSize - dLaserStep;
            dLaserFactor = dLaserSize / 2.0;
            EllipseLaser.Width = dLaserSize;
            EllipseLaser.Height = dLaserSize;
            laserP = Mouse.GetPosition(this);
            Canvas.SetLeft(this.EllipseLaser, (laserP.X - dLaserFactor));
            Canvas.SetTop(this.EllipseLaser, (laserP.Y - dLaserFactor));
            EllipseLaser.Visibility = Visibility.Visible; ;
        }

        /// <summary>
        /// Collapsed takes the dot out of layout. A later mouse enter, size change, qualifying
        /// mouse move or A32_2 touch move makes it visible again.
        /// </summary>
        public void HideLaserEllipses()
        {
            EllipseLaser.Visibility = Visibility.Collapsed;
        }

        #endregion

        /// <summary>
        /// Shows the dot on this window and passes this display's id to
        /// SettingManager.HideLaserEllipse.
        /// </summary>
        private void Canvas_MouseEnter(object sender, MouseEventArgs e)
        {
            this.EllipseLaser.Visibility = Visibility.Visible;
            SettingManager.GetInstance().HideLaserEllipse(_DisplayInfo.dwId);
        }

        private void Canvas_MouseLeave(object sender, MouseEventArgs e)
        {
        }

     
        /// <summary>
        /// Touch moves the dot only on the A32_2 model. The touch point is taken relative to this
        /// window and centred the same way as a mouse position.
        /// </summary>
        private void Canvas_TouchMove(object sender, TouchEventArgs e)
        {
            if(CoolMainContent.DeviceModel == eDevicemodel.A32_2)
            {
                this.EllipseLaser.Visibility = Visibility.Visible;
                TouchPoint tp = e.GetTouchPoint(this);
                laserP = new Point(tp.Position.X, tp.Position.Y);
                Canvas.SetLeft(this.EllipseLaser, (laserP.X - dLaserFactor));
                Canvas.SetTop(this.EllipseLaser, (laserP.Y - dLaserFactor));
            }
            
        }
    }
}
