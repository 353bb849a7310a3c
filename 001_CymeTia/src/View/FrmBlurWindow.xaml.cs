/*
 * Shows a screenshot of one monitor as a blurred, full-window backdrop, with a circle or square
 * spotlight that follows the mouse and shows that part of the screenshot through the Viewbox of vb
 * or vb_rect. UpdateScreenWindow places the window over the monitor and crops the shared capture
 * into the backdrop. Mouse moves, SetWindowMaximized and the zoom methods move or resize the shape
 * and then call UpdateViewbox to keep the shown region under it. Settings come from and go back to
 * the static CoolMainContent, which is read on every call. Clicks, Backspace/Enter/Space hotkeys,
 * key presses and the keyboard hook close the window through SettingManager, each also resetting
 * screenModel to None.
 */
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper.Screen;
using GalaSoft.MvvmLight.Messaging;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;


namespace CymeTia.View
{
    /// <summary>
    /// FrmBlurWindow.xaml 的交互逻辑
    /// </summary>
    public partial class FrmBlurWindow : Window
    {
        /// <summary>
        /// Win32 middle-button-down message, handled in WndProc alongside the right-button message.
        /// </summary>
        private const int WM_MBUTTONDOWN = 0x0207;

        /// <summary>
        /// Its UninstallHook is called in NewKeyPress; the shown code does not assign it.
        /// </summary>
        CymeTia.Common.KeyboardHook _keyboardHook = null;
        /// <summary>
        /// Atom ids from GlobalAddAtom, used both as hotkey ids when registering and as the wParam
        /// values matched in WndProc; all are unregistered together on Closing.
        /// </summary>
        int hotkeyEsc, hotkeyUp, hotkeyDown, hotkeyBackSpace, hotkeyEnter, hotkeySpace, hotkeyLeft, hotkeyRight;
        /// <summary>
        /// Monitor this window covers; UpdateScreenWindow compares an incoming DisplayInfo against
        /// it to skip redundant updates, and MouseEnter passes its dwId to hide the spotlight on
        /// other windows.
        /// </summary>
        public DisplayInfo _DisplayInfo;
        private System.Drawing.Bitmap b;
        public event PropertyChangedEventHandler PropertyChanged;
        private System.Windows.Point prePoint = new System.Windows.Point(-1, -1);
        private double dShotSize = 180, dShotStep = 1;
        /// <summary>
        /// Zoom divisor for UpdateViewbox: the source region is 10/_rate of the shape's size, so 10
        /// gives a 1:1 view.
        /// </summary>
        private int _rate = 10;

        public FrmBlurWindow(DisplayInfo displayinfo, Bitmap bitmap)
        {

            InitializeComponent();
            // Blur grows with SpotlightOpacity, e.g. 0.5 gives radius 5 + 5 = 10.
            blurEffect.Radius = 5 + (CoolMainContent.SpotlightOpacity * 10);

            // sSize acts as a radius: the shape is sSize*2 wide, and Unloaded writes half the
            // final width back.
            dShotSize = CoolMainContent.sSize;
            //界面初始化时设置两个都不可见
            magnifierEllipse.Visibility = Visibility.Hidden;//圆形不可见
            magnifierRect.Visibility = Visibility.Hidden;//矩形不可见
            // Only the shape selected by bSpotlightShape is sized; the other keeps its XAML size
            // and stays hidden.
            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                magnifierEllipse.Width = CoolMainContent.sSize * (2);
                magnifierEllipse.Height = CoolMainContent.sSize * (2);
            }
            else//矩形
            {
                magnifierRect.Width = CoolMainContent.sSize * (2);
                magnifierRect.Height = CoolMainContent.sSize * (2);
            }
            _DisplayInfo = displayinfo;
            // bInitWindow = true forces the full layout, since _DisplayInfo was just set to the
            // same value and the equality check would otherwise return early.
            UpdateScreenWindow(displayinfo, bitmap, true);
        }

        /// <summary>
        /// Moves and sizes the window over a monitor and fills both the backdrop image and the
        /// border brush from a crop of the capture; a repeated call for the same display id and
        /// screen rectangle returns without work unless bInitWindow is set.
        /// </summary>
        public void UpdateScreenWindow(DisplayInfo displayinfo, Bitmap bitmap, bool bInitWindow = false)
        {
            if (!bInitWindow && displayinfo.dwId == _DisplayInfo.dwId &&
                displayinfo.rcScreen.X == _DisplayInfo.rcScreen.X && displayinfo.rcScreen.Y == _DisplayInfo.rcScreen.Y
                && displayinfo.rcScreen.Right == _DisplayInfo.rcScreen.Right  && displayinfo.rcScreen.Bottom == _DisplayInfo.rcScreen.Bottom)
            {
                return;
            }
            _DisplayInfo = displayinfo;

            // A Graphics for the desktop handle gives the DPI; the ratio converts device pixels to
            // WPF units, e.g. DpiX 144 gives 96/144 ≈ 0.667, so rcScreen.X 1920 becomes Left 1280.
            System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(System.IntPtr.Zero);
            double ScaleFactor = (96.0 / g.DpiX);
            g.Dispose();

            this.Left = displayinfo.rcScreen.X * ScaleFactor;
            this.Top = displayinfo.rcScreen.Y * ScaleFactor;
            //同上  
            this.Width = displayinfo.rcScreen.Width * ScaleFactor;
            this.Height = displayinfo.rcScreen.Height * ScaleFactor;
            this.BackgroundImage.Width = this.Width;
            this.BackgroundImage.Height = this.Height;
            this.BackgroundImage.Stretch = System.Windows.Media.Stretch.Fill;
            var screenBounds = Helper.Screen.FormScreenUtil.GetScreenBound();
            // Crop offset is the monitor origin minus the origin from GetScreenBound, so a monitor
            // at X 1920 with bounds Left 0 is cut from pixel 1920 of the capture.
            b = KiCut(bitmap, _DisplayInfo.rcMonitor.Left - screenBounds.Left, _DisplayInfo.rcMonitor.Top - screenBounds.Top, _DisplayInfo.rcMonitor.Width, _DisplayInfo.rcMonitor.Height);
            this.BackgroundImage.Source = BitmapToBitmapImage(b);
            border.Width = this.Width;
            border.Height = this.Height;
            ImageBrush brush = new ImageBrush();
            // Each call builds a separate frozen BitmapImage from the crop.
            brush.ImageSource = BitmapToBitmapImage(b);
            brush.Stretch = System.Windows.Media.Stretch.Fill;
            border.Background = brush;
            this.Focus();
            // Disposing is possible here because BitmapToBitmapImage loads the pixels fully with
            // OnLoad and no longer refers to the bitmap.
            b.Dispose();
        }

        /// <summary>
        /// Centres the visible shape on the current cursor, converting the screen-pixel cursor
        /// position into window coordinates with PointFromScreen.
        /// </summary>
        public void SetWindowMaximized()
        {
            POINT point = default(POINT);
            Win32API.GetCursorPos(ref point);
            var p = PointFromScreen(new System.Windows.Point(point.X, point.Y));

            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                double radius = magnifierEllipse.Width / 2;
                Canvas.SetLeft(magnifierCanvas, p.X - radius);
                Canvas.SetTop(magnifierCanvas, p.Y - radius);
                // The Viewbox is updated before the shape is made visible, so it appears already
                // showing the region at the new position.
                UpdateViewbox();
                //显示
                magnifierEllipse.Visibility = Visibility.Visible;
            }
            else//矩形
            {
                double radius = magnifierRect.Width / 2;
                Canvas.SetLeft(magnifierCanvas, p.X - radius);
                Canvas.SetTop(magnifierCanvas, p.Y - radius);
                UpdateViewbox();
                //显示
                magnifierRect.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Encodes the GDI bitmap as BMP in memory and decodes it as a WPF image; OnLoad reads the
        /// whole stream during EndInit, which lets the using block dispose the stream, and Freeze
        /// makes the image usable across threads.
        /// </summary>
        public static BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                ms.Position = 0;
                BitmapImage bitmapImage = new BitmapImage();
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
                return bitmapImage;
            }
        }

        /// <summary>
        /// Copies the rectangle at (StartX, StartY) of size iWidth by iHeight into a new 24-bit
        /// bitmap at the same size, so no scaling occurs; any exception yields null.
        /// </summary>
        public static System.Drawing.Bitmap KiCut(System.Drawing.Bitmap b, int StartX, int StartY, int iWidth, int iHeight)
        {
            try
            {
                System.Drawing.Bitmap bmpOut = new System.Drawing.Bitmap(iWidth, iHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
                System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmpOut);
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                g.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;
                g.DrawImage(b, new Rectangle(0, 0, iWidth, iHeight), new System.Drawing.Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);
                g.Dispose();
                return bmpOut;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Keyboard hook callback: handle is always set true, and flag 0 uninstalls the hook,
        /// resets screenModel and closes the window.
        /// </summary>
        private void NewKeyPress(CymeTia.Common.KeyboardHook.HookStruct param, int flag, out bool handle)
        {
            handle = true;
            if (flag == 0)
            {
                _keyboardHook.UninstallHook();
                CoolMainContent.screenModel = eScreenModel.None;

                // Close runs on a new thread that invokes back onto the application dispatcher, so
                // it executes on the UI thread after this callback returns.
                new Thread(() =>
                {
                    App.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        SettingManager.GetInstance().CloseFrmBlurWindow();
                    }));
                }).Start();

            }
        }

        /// <summary>
        /// Any key reaching the window closes it; UpdateScreenWindow calls Focus so the window can
        /// receive these keys.
        /// </summary>
        private void thisWindow_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            CoolMainContent.screenModel = eScreenModel.None;
            SettingManager.GetInstance().CloseFrmBlurWindow();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Registration needs a window handle, which exists once the window has loaded.
            RegisterHotKey();
            // With sCursor off, the system cursor is hidden over the whole application until
            // Unloaded clears the override.
            if (!CoolMainContent.sCursor)
            {
                Mouse.OverrideCursor = Cursors.None;
            }
        }
        private void thisWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;

            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                // The cast applies before the division, so a width of 364 stores 182 as the radius
                // for the next window.
                CoolMainContent.sSize = (int)magnifierEllipse.Width / 2;

            }

            else
            {
                CoolMainContent.sSize = (int)magnifierRect.Width / 2;


            }
        }

        private void thisWindow_Closing(object sender, CancelEventArgs e)
        {
            //注销热键
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyUp, hotkeyDown, hotkeyBackSpace, hotkeyEnter, hotkeySpace, hotkeyLeft, hotkeyRight);
        }

        /// <summary>
        /// Attaches WndProc before registering so WM_HOTKEY messages reach it; keys use Win32
        /// virtual-key codes: 0x26 up, 0x28 down, 0x08 Backspace, 0x0d Enter, 0x20 Space, 0x25
        /// left, 0x27 right.
        /// </summary>
        private void RegisterHotKey()
        {
            WindowInteropHelper wih = new WindowInteropHelper(this);
            HwndSource.FromHwnd(wih.Handle).AddHook(WndProc);

            hotkeyEsc = WindowsHotKey.GlobalAddAtom("ShotEsc");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_ESCAPE);

            hotkeyUp = WindowsHotKey.GlobalAddAtom("ShotUp");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyUp, WindowsHotKey.KeyModifiers.None, 0x26);

            hotkeyDown = WindowsHotKey.GlobalAddAtom("ShotDown");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyDown, WindowsHotKey.KeyModifiers.None, 0x28);

            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("ShotBackSpace");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyBackSpace, WindowsHotKey.KeyModifiers.None, 0x08);

            hotkeyEnter = WindowsHotKey.GlobalAddAtom("ShotEnter");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, 0x0d);

            hotkeySpace = WindowsHotKey.GlobalAddAtom("ShotSpace");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, 0x20);

            hotkeyLeft = WindowsHotKey.GlobalAddAtom("ShotLeft");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyLeft, WindowsHotKey.KeyModifiers.None, 0x25);

            hotkeyRight = WindowsHotKey.GlobalAddAtom("ShotRight");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyRight, WindowsHotKey.KeyModifiers.None, 0x27);
        }

        private System.IntPtr WndProc(System.IntPtr hwnd, int msg, System.IntPtr wParam, System.IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                // Left click closes the window unless DeviceModel is one of the five listed
                // models, in which case clicks leave it open.
                case Win32API.WM_LBUTTONDOWN:
                    {
                        if (CoolMainContent.DeviceModel != eDevicemodel.A9 && CoolMainContent.DeviceModel != eDevicemodel.A9Pro && CoolMainContent.DeviceModel != eDevicemodel.A20C && CoolMainContent.DeviceModel != eDevicemodel.A20T && CoolMainContent.DeviceModel != eDevicemodel.A31)
                        {
                            SettingManager.GetInstance().CloseFrmBlurWindow(); CoolMainContent.screenModel = eScreenModel.None;
                        }

                        break;
                    }
                case Win32API.WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    {
                        if (CoolMainContent.DeviceModel != eDevicemodel.A9 && CoolMainContent.DeviceModel != eDevicemodel.A9Pro && CoolMainContent.DeviceModel != eDevicemodel.A20C && CoolMainContent.DeviceModel != eDevicemodel.A20T && CoolMainContent.DeviceModel != eDevicemodel.A31)
                        {
                            SettingManager.GetInstance().CloseFrmBlurWindow(); CoolMainContent.screenModel = eScreenModel.None;
                        }

                        break;
                    }
                // Only Backspace, Enter and Space close the window; Esc and arrow hotkeys are
                // marked handled and do nothing else here.
                case Win32API.WM_HOTKEY:
                    {
                        int hotKey = wParam.ToInt32();
                        if (hotKey == hotkeyBackSpace || hotKey == hotkeyEnter || hotKey == hotkeySpace)
                        {
                            CoolMainContent.screenModel = eScreenModel.None;
                            SettingManager.GetInstance().CloseFrmBlurWindow();
                        }
                        handled = true;

                        break;
                    }
            }

            // Returns zero for every message; only WM_HOTKEY sets handled, so click messages
            // continue to WPF.
            return IntPtr.Zero;
        }

        /// <summary>
        /// Sets the brush Viewbox to a square centred on the shape, with side width*10/_rate. With
        /// _rate 10, width 360 and canvas left 100, the centre is 280 and rect.X = 280 - 180 + 0 =
        /// 100, width 360. With _rate 20, the side is 180 and rect.X = 100 + 90 = 190, still
        /// centred, giving a 2x view.
        /// </summary>
        private void UpdateViewbox()
        {
            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                // Integer 10 over _rate, as a double, so _rate 20 yields 0.5 rather than 0.
                double rate = 10d / _rate;
                double width = magnifierEllipse.Width;
                double actualrate = width * rate;

                //magnifierEllipse
                System.Windows.Point point = new System.Windows.Point(Canvas.GetLeft(magnifierCanvas) + width / 2, Canvas.GetTop(magnifierCanvas) + width / 2);
                Rect rect = vb.Viewbox;
                double x = 0;
                double y = 0;

                x = width / 2;
                y = width / 2;
                rect.X = point.X - x + (width - (width * rate)) / 2;
                rect.Y = point.Y - y + (width - (width * rate)) / 2;
                rect.Width = actualrate;
                rect.Height = actualrate;
                vb.Viewbox = rect;
                return;
            }
            else//矩形
            {
                double rate = 10d / _rate;

                double width = magnifierRect.Width;
                double actualrate = width * rate;
                System.Windows.Point point = new System.Windows.Point(Canvas.GetLeft(magnifierCanvas) + width / 2, Canvas.GetTop(magnifierCanvas) + width / 2);
                Rect rect = vb_rect.Viewbox;
                double x = 0;
                double y = 0;

                x = width / 2;
                y = width / 2;
                rect.X = point.X - x + (width - (width * rate)) / 2;
                rect.Y = point.Y - y + (width - (width * rate)) / 2;
                rect.Width = actualrate;
                rect.Height = actualrate;
                vb_rect.Viewbox = rect;
            }

        }

        /// <summary>
        /// Keeps the shape centred on the mouse by placing the canvas at the cursor minus half the
        /// shape width.
        /// </summary>
        private void RootView_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            System.Windows.Point relativePoint = Mouse.GetPosition(this);
            double radius = 0;
            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                radius = magnifierEllipse.Width / 2;
            }
            else//矩形
            {
                radius = magnifierRect.Width / 2;
            }

            Canvas.SetLeft(magnifierCanvas, relativePoint.X - radius);
            Canvas.SetTop(magnifierCanvas, relativePoint.Y - radius);

            UpdateViewbox();
        }

        /// <summary>
        /// Grows the shape by 4 and moves the canvas by 2 up and left so the centre stays put;
        /// growth stops once the height exceeds the primary screen height from Windows Forms, which
        /// is in device pixels.
        /// </summary>
        public void ZoomWindowPlus()
        {
            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                if (magnifierEllipse.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
                {
                    return;
                }
                Canvas.SetLeft(magnifierCanvas, (Canvas.GetLeft(magnifierCanvas) - 2d));
                Canvas.SetTop(magnifierCanvas, (Canvas.GetTop(magnifierCanvas) - 2d));
                magnifierEllipse.Width += 4d;
                magnifierEllipse.Height += 4d;
            }
            else//矩形
            {
                if (magnifierRect.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
                {
                    return;
                }
                Canvas.SetLeft(magnifierCanvas, (Canvas.GetLeft(magnifierCanvas) - 2d));
                Canvas.SetTop(magnifierCanvas, (Canvas.GetTop(magnifierCanvas) - 2d));
                magnifierRect.Width += 4d;
                magnifierRect.Height += 4d;
            }
            UpdateViewbox();
        }

        public void ZoomWindowMinus()
        {
            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                // Shrinking stops once width is below 240; from 360 in steps of 4 it reaches 240,
                // then one more call gives 236 and further calls do nothing.
                if (magnifierEllipse.Width < 240)
                {
                    return;
                }
                Canvas.SetLeft(magnifierCanvas, (Canvas.GetLeft(magnifierCanvas) + 2d));
                Canvas.SetTop(magnifierCanvas, (Canvas.GetTop(magnifierCanvas) + 2d));
                magnifierEllipse.Width -= 4d;
                magnifierEllipse.Height -= 4d;
            }
            else//矩形
            {
                if (magnifierRect.Width < 240)
                {
                    return;
                }

                Canvas.SetLeft(magnifierCanvas, (Canvas.GetLeft(magnifierCanvas) + 2d));
                Canvas.SetTop(magnifierCanvas, (Canvas.GetTop(magnifierCanvas) + 2d));
                magnifierRect.Width -= 4d;
                magnifierRect.Height -= 4d;
            }
            UpdateViewbox();
        }

        /// <summary>
        /// Hides the active shape; the blurred backdrop stays visible.
        /// </summary>
        public void HideBlurEllipses()
        {
            //隐藏Blur效果
            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                magnifierEllipse.Visibility = Visibility.Hidden;
            }
            else//矩形
            {
                magnifierRect.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Shows the spotlight on the window under the mouse and asks SettingManager to hide it on
        /// windows for other display ids.
        /// </summary>
        private void rootLayout_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (!CoolMainContent.bSpotlightShape)//圆形
            {
                magnifierEllipse.Visibility = Visibility.Visible;
            }
            else//矩形
            {
                magnifierRect.Visibility = Visibility.Visible;
            }
            SettingManager.GetInstance().HideOtherBlurById(_DisplayInfo.dwId);
        }

        private void rootLayout_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {

        }

    }
}
