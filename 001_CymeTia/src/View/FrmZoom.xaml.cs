/*
 * Shows one monitor's part of a supplied desktop bitmap, stretched across a window that covers
 * that monitor, and moves a circular or square magnifier over it that enlarges the area under the
 * pointer. The constructor and UpdateScreenWindow crop the monitor's region with KiCut, convert it
 * with BitmapToBitmapImage and set it as the background. Mouse, touch and SetWindowMaximized
 * centre the magnifier canvas on the pointer, and UpdateViewbox then recomputes the source region
 * from Rate and the magnifier size. Shape and size are read from and written back to the shared
 * CoolMainContent settings. Loaded registers global hotkeys and hides the cursor, key or button
 * input asks SettingManager to close the zoom, and Closing unregisters the hotkeys.
 */
using CymeTia.Common;
using APSla = CymeTia.Common.APSla;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

namespace CymeTia.View
{
    /// <summary>
    /// FrmZoom.xaml 的交互逻辑
    /// </summary>
    public partial class FrmZoom : Window, INotifyPropertyChanged
    {

        #region desktop

        [DllImport("user32.dll", SetLastError = false)]
        public static extern IntPtr GetDesktopWindow();

        /// <summary>
        /// Frees a GDI object handle; BitmapToBitmapSource uses it to release the HBITMAP created
        /// by GetHbitmap.
        /// </summary>
        [DllImport("gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        #endregion

        /// <summary>
        /// Each hotkey field holds the atom returned by GlobalAddAtom. It serves as the id given to
        /// RegisterHotKey, is matched against the WM_HOTKEY wParam, and is passed back on Closing
        /// to unregister.
        /// </summary>
        private int hotkeyEsc;//添加按下Esc的热键 
        private int hotkeyUp;//添加按下Up的热键
        private int hotkeyDown;//添加按下Down的热键

        //add 秒收
        private int hotkeyBackSpace;//添加按下BackSpace的热键
        private int hotkeyEnter;//添加按下换行键的热键 
        private int hotkeySpace;//添加按下空格的热键 
        private int hotkeyLeft;//添加按下左键的热键 
        private int hotkeyRight;//添加按下右键的热键

        private const int WS_EX_NOACTIVATE = 0x08000000;
        private const int GWL_EXSTYLE = -20;

        /// <summary>
        /// Win32 virtual-key codes, registered as hotkeys with no modifier keys.
        /// </summary>
        private const int VK_BACK = 0x08;
        private const int VK_RETURN = 0x0D;
        private const int VK_ESCAPE = 0x1B;
        private const int VK_SPACE = 0x20;
        private const int VK_LEFT = 0x25;
        private const int VK_UP = 0x26;
        private const int VK_RIGHT = 0x27;
        private const int VK_DOWN = 0x28;

        /// <summary>
        /// Window messages checked in WndProc; WM_HOTKEY is posted to this window when one of its
        /// registered hotkeys is pressed.
        /// </summary>
        private const int WM_KEYDOWN = 0x0100;
        private const int WM_LBUTTONDOWN = 0x0201;
        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_MBUTTONDOWN = 0x0207;
        private const int WM_HOTKEY = 0x0312;


        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Ten times the magnification: UpdateViewbox divides 10 by it, so 10 shows the image at 1x
        /// and 20 at 2x.
        /// </summary>
        private int _rate = 10;
        private bool bInitWindow = true;

        /// <summary>
        /// The monitor this window covers; UpdateScreenWindow compares against it to skip redundant
        /// redraws, and MouseEnter passes its dwId to hide the other zoom windows.
        /// </summary>
        public CymeTia.Helper.Screen.DisplayInfo _DisplayInfo;
               
        public FrmZoom()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both magnifier shapes start hidden and only the one selected by bMagnifierShape gets the
        /// saved size; it stays hidden until SetWindowMaximized or MouseEnter shows it.
        /// </summary>
        public FrmZoom(CymeTia.Helper.Screen.DisplayInfo displayinfo, System.Drawing.Bitmap bitmap)
        {

            InitializeComponent();

            magnifierEllipse.Visibility = Visibility.Hidden;
            magnifierRect.Visibility = Visibility.Hidden;
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                magnifierEllipse.Width = Common.APSla.CoolMainContent.pSize;
                magnifierEllipse.Height = Common.APSla.CoolMainContent.pSize;
            }
            else
            {
                magnifierRect.Width = Common.APSla.CoolMainContent.pSize;
                magnifierRect.Height = Common.APSla.CoolMainContent.pSize;
            }

            // Setting Rate also runs UpdateViewbox, so the viewbox is computed from the saved size
            // before the background is loaded.
            Rate = Common.APSla.CoolMainContent.MagnifierZoomSize * 10;

            _DisplayInfo = displayinfo;

            // Passing true skips the same-display check, which would otherwise return at once
            // because _DisplayInfo was just set to displayinfo.
            UpdateScreenWindow(displayinfo, bitmap, true);


        }

        /// <summary>
        /// Positions the window over the given monitor and replaces the background with that
        /// monitor's crop of bitmap. Unless bInitWindow is true, it does nothing when the id and
        /// screen rectangle match the current display.
        /// </summary>
        public void UpdateScreenWindow(CymeTia.Helper.Screen.DisplayInfo displayinfo, System.Drawing.Bitmap bitmap, bool bInitWindow = false)
        {
            if (!bInitWindow)
            {
                // Only the id and the four edges of rcScreen are compared; a changed rcMonitor
                // alone does not trigger a redraw.
                if (displayinfo.dwId == _DisplayInfo.dwId &&
                    displayinfo.rcScreen.X == _DisplayInfo.rcScreen.X &&
                    displayinfo.rcScreen.Y == _DisplayInfo.rcScreen.Y &&
                    displayinfo.rcScreen.Right == _DisplayInfo.rcScreen.Right &&
                    displayinfo.rcScreen.Bottom == _DisplayInfo.rcScreen.Bottom)
                    return;
            }

            _DisplayInfo = displayinfo;
            // The monitor rectangle is in physical pixels, while WPF positions are in 96-DPI
            // units. For example, at 144 DPI zoom is 96/144 ≈ 0.667, so a monitor at X 1920 gives
            // Left 1280.
            Graphics graphics = Graphics.FromHwnd(IntPtr.Zero);
            double zoom = 96 / graphics.DpiX;
            graphics.Dispose();
            this.Left = displayinfo.rcScreen.X * zoom;
            this.Top = displayinfo.rcScreen.Y * zoom;
            this.Width = displayinfo.rcScreen.Width * zoom;
            this.Height = displayinfo.rcScreen.Height * zoom;
            BackgroundImage.Width = this.Width;
            BackgroundImage.Height = this.Height;
            BackgroundImage.Stretch = Stretch.Fill;

            // The desktop bitmap starts at the virtual screen's top-left, so monitor coordinates
            // are made relative to it. If the virtual screen starts at -1920 and the monitor at 0,
            // the crop starts at X 1920.
            Rectangle rectVirtualScreen = CymeTia.Helper.Screen.FormScreenUtil.GetScreenBound();
            b = KiCut(bitmap, _DisplayInfo.rcMonitor.Left - rectVirtualScreen.Left, _DisplayInfo.rcMonitor.Top - rectVirtualScreen.Top,
                    _DisplayInfo.rcMonitor.Width, _DisplayInfo.rcMonitor.Height);

            // BitmapToBitmapImage copies the pixels into its own frozen image, which is why the
            // crop can be disposed right after.
            BackgroundImage.Source = BitmapToBitmapImage(b);
            this.Focus();

            b.Dispose();
        }

        Bitmap b;

        /// <summary>
        /// Centres the magnifier of the current shape on the cursor, refreshes the viewbox and
        /// makes it visible. Both offsets use half the width because the shapes are kept square.
        /// </summary>
        public void SetWindowMaximized()
        {
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                POINT mousePoint = new POINT();
                Win32API.GetCursorPos(ref mousePoint);
                // GetCursorPos gives physical screen pixels, and PointFromScreen turns them into
                // window coordinates for the canvas.
                Point point = PointFromScreen(new Point(mousePoint.X, mousePoint.Y));
                var widthEllipse = magnifierEllipse.Width / 2;
                Canvas.SetLeft(magnifierCanvas, point.X - widthEllipse);
                Canvas.SetTop(magnifierCanvas, point.Y - widthEllipse);
                UpdateViewbox();
                magnifierEllipse.Visibility = Visibility.Visible;
            }
            else
            {
                POINT mousePoint = new POINT();
                Win32API.GetCursorPos(ref mousePoint);
                Point point = PointFromScreen(new Point(mousePoint.X, mousePoint.Y));
                var widthEllipse = magnifierRect.Width / 2;
                Canvas.SetLeft(magnifierCanvas, point.X - widthEllipse);
                Canvas.SetTop(magnifierCanvas, point.Y - widthEllipse);
                UpdateViewbox();
                magnifierRect.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Hotkeys are registered here because the window needs an HWND. Mouse.OverrideCursor hides
        /// the system cursor so only the magnifier follows the pointer.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterHotKey();
            Mouse.OverrideCursor = Cursors.None;
        }


        /// <summary>
        /// Restores the normal cursor and stores the current magnifier width as the size for the
        /// next zoom window.
        /// </summary>
        private void thisWindow_Unloaded(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = null;
            //保存Windows放大镜尺寸
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
                Common.APSla.CoolMainContent.pSize = (int)magnifierEllipse.Width;
            else
                Common.APSla.CoolMainContent.pSize = (int)magnifierRect.Width;
        }

        /// <summary>
        /// Unregisters by the same window handle and atom ids that RegisterHotKey used.
        /// </summary>
        private void thisWindow_Closing(object sender, CancelEventArgs e)
        {
            //注销热键
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyUp, hotkeyDown, hotkeyBackSpace, hotkeyEnter, hotkeySpace, hotkeyLeft, hotkeyRight);
        }

        /// <summary>
        /// Raises PropertyChanged for bindings and recomputes the viewbox, so a new rate takes
        /// effect at once.
        /// </summary>
        public int Rate
        {
            get { return _rate; }
            set
            {
                _rate = value;
                OnPropertyChanged("Rate");
                UpdateViewbox();
            }
        }


        #region key down

        //注册热键非常简单，仅需调用 RegisterHotKey 这个API,然后添加 WM_HOTKEY 消息响应。

        private void RegisterHotKey()
        {

            // Hooks WndProc into this window's message loop, then registers eight global keys
            // without modifiers, each under its own named atom.
            WindowInteropHelper wih = new WindowInteropHelper(this);

            #region hotkey
            //创建Esc
            HwndSource hWndSource = HwndSource.FromHwnd(wih.Handle);
            hWndSource.AddHook(new HwndSourceHook(WndProc));
            hotkeyEsc = WindowsHotKey.GlobalAddAtom("ZoomEsc");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, VK_ESCAPE);

            //创建Up
            hotkeyUp = WindowsHotKey.GlobalAddAtom("ZoomUp");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyUp, WindowsHotKey.KeyModifiers.None, VK_UP);


            //创建Down
            hotkeyDown = WindowsHotKey.GlobalAddAtom("ZoomDown");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyDown, WindowsHotKey.KeyModifiers.None, VK_DOWN);


            //add 秒收
            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("ZoomBackSpace");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyBackSpace, WindowsHotKey.KeyModifiers.None, VK_BACK);
            hotkeyEnter = WindowsHotKey.GlobalAddAtom("ZoomEnter");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, VK_RETURN);
            hotkeySpace = WindowsHotKey.GlobalAddAtom("ZoomSpace");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, VK_SPACE);
            hotkeyLeft = WindowsHotKey.GlobalAddAtom("ZoomLeft");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyLeft, WindowsHotKey.KeyModifiers.None, VK_LEFT);
            hotkeyRight = WindowsHotKey.GlobalAddAtom("ZoomRight");
            WindowsHotKey.RegisterHotKey(wih.Handle, hotkeyRight, WindowsHotKey.KeyModifiers.None, VK_RIGHT);

            #endregion


        }

        //主要消息处理和响应
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {

            //热键
            if (this.Visibility == Visibility.Hidden)
                return IntPtr.Zero;

            // Runs for every message this window receives. While the window is hidden it returns
            // early, so a hidden zoom window ignores hotkeys and clicks.
            switch (msg) {
                case WM_KEYDOWN:
                case WM_LBUTTONDOWN:
                case WM_RBUTTONDOWN:
                case WM_MBUTTONDOWN:
                    {

                        //退出放大镜
                        if (Common.APSla.CoolMainContent.DeviceModel != eDevicemodel.A9 &&
                                Common.APSla.CoolMainContent.DeviceModel != eDevicemodel.A9Pro &&
                                Common.APSla.CoolMainContent.DeviceModel != eDevicemodel.A20C &&
                                Common.APSla.CoolMainContent.DeviceModel != eDevicemodel.A20T &&
                                Common.APSla.CoolMainContent.DeviceModel != eDevicemodel.A31 &&
                                Common.APSla.CoolMainContent.DeviceModel != eDevicemodel.A32_1 &&
                                Common.APSla.CoolMainContent.DeviceModel != eDevicemodel.A32_2) {
                            // For device models outside this list, any key or mouse button down
                            // resets the screen mode and closes the zoom; for the listed models
                            // the message is ignored.
                            Common.APSla.CoolMainContent.screenModel = eScreenModel.None;

                            //退出放大镜
                            SettingManager.GetInstance().CloseFrmZoom();
                        }

                        // handled is left false, so WPF still processes the key or click after
                        // this.
                        return IntPtr.Zero;

                    }

                // For WM_HOTKEY, wParam carries the id given at registration, here one of the atom
                // fields.
                case WM_HOTKEY:
                    //每当热键按下，都会触发此消息   
                    int intHotkeyIndex = wParam.ToInt32();


                    // Backspace, Enter, Space, Left and Right close the zoom. Esc, Up and Down are
                    // marked handled but take no action in this method.
                    if (intHotkeyIndex == hotkeyBackSpace || intHotkeyIndex == hotkeyEnter
                        || intHotkeyIndex == hotkeySpace || intHotkeyIndex == hotkeyLeft
                        || intHotkeyIndex == hotkeyRight)  //退格 换行 空格 左 右
                    {
                        Common.APSla.CoolMainContent.screenModel = eScreenModel.None;

                        //退出放大镜
                         SettingManager.GetInstance().CloseFrmZoom();
                    }
                    handled = true;
                   
                    break;
            }
            return IntPtr.Zero;
        }


        #endregion

        /// <summary>
        /// Sets the brush viewbox to a square of size × 10/_rate centred on the magnifier centre.
        /// Example: Rate 20, diameter 200, canvas at (100, 50) gives centre (200, 150) and ratio
        /// 0.5, so rc = (150, 100, 100, 100), showing 100 px of background in 200 px, which is 2x.
        /// </summary>
        private void UpdateViewbox()
        {
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                double ratio = ((double)10) / _rate;
                double diameter = magnifierEllipse.Width;
                double size = diameter * ratio;
                
                    var pt = new Point(
                        Canvas.GetLeft(magnifierCanvas) + (diameter) / 2,
                        Canvas.GetTop(magnifierCanvas) + (diameter) / 2);

                    var rc = vb.Viewbox;
                    double x;
                    double y;
                    x = diameter / 2;
                    y = diameter / 2;
                    // Subtracting half the diameter and adding half the shrink equals centre minus
                    // size/2, keeping the sampled square centred under the pointer.
                    rc.X = pt.X - x + (diameter - diameter * ratio) / 2;
                    rc.Y = pt.Y - y + (diameter - diameter * ratio) / 2;
                    rc.Width = size;
                    rc.Height = size;

                    vb.Viewbox = rc;
            }
            else
            {
                double ratio = ((double)10) / _rate;
                double wh = magnifierRect.Width;
                double size = wh * ratio;

                var pt = new Point(
                    Canvas.GetLeft(magnifierCanvas) + (wh) / 2,
                    Canvas.GetTop(magnifierCanvas) + (wh) / 2);

                var rc = vb_rect.Viewbox;
                double x;
                double y;
                x = wh / 2;
                y = wh / 2;
                rc.X = pt.X - x + (wh - wh * ratio) / 2;
                rc.Y = pt.Y - y + (wh - wh * ratio) / 2;
                rc.Width = size;
                rc.Height = size;

                vb_rect.Viewbox = rc;
            }
        }

        /// <summary>
        /// Raises PropertyChanged only when there are subscribers; Rate is the one property that
        /// calls it.
        /// </summary>
        protected void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region imgcut  
        /// <summary>
        /// Copies the iWidth × iHeight area starting at (StartX, StartY) of b into a new 24-bit
        /// bitmap at 1:1 scale. Returns null if any step throws, such as a zero or negative size.
        /// </summary>
        public static Bitmap KiCut(Bitmap b, int StartX, int StartY, int iWidth, int iHeight)
        {
            try
            {
                // The caller owns the returned bitmap and must dispose it.
                Bitmap bmpOut = new Bitmap(iWidth, iHeight, System.Drawing.Imaging.PixelFormat.Format24bppRgb);

                Graphics g = Graphics.FromImage(bmpOut);
                g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighSpeed;
                g.DrawImage(b, new System.Drawing.Rectangle(0, 0, iWidth, iHeight), new System.Drawing.Rectangle(StartX, StartY, iWidth, iHeight), GraphicsUnit.Pixel);
                g.Dispose();

                return bmpOut;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null for a null bitmap. Otherwise it encodes the bitmap as BMP into a memory
        /// stream and decodes it into a BitmapImage.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage BitmapToBitmapImage(Bitmap bitmap)
        {
            if (bitmap == null)
            {
                return null;
            }
            using (var memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Bmp);
                memory.Position = 0;

                var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();
                bitmapImage.BeginInit();
                // OnLoad reads all pixels during EndInit, so the image stays valid after the using
                // block disposes the stream.
                bitmapImage.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = memory;
                bitmapImage.EndInit();
                // Freezing makes the image read-only, so it can be shared across threads.
                bitmapImage.Freeze();

                return bitmapImage;
            }
        }
        #endregion

        #region Others
        /// <summary>
        /// Wraps a GDI HBITMAP of the bitmap in a WPF BitmapSource.
        /// </summary>
        private BitmapSource BitmapToBitmapSource(Bitmap bitmap)
        {
            IntPtr hBitmap = bitmap.GetHbitmap();

            var bsrc = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                System.Windows.Int32Rect.Empty,
                System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());

            // GetHbitmap allocates a new GDI object each call; deleting it here after the
            // BitmapSource has been created keeps handles from piling up.
            DeleteObject(hBitmap);
            return bsrc;
        }
        #endregion

        /// <summary>
        /// Keeps the magnifier centred on the mouse by placing the canvas corner half the shape
        /// width up and left of the pointer.
        /// </summary>
        private void RootView_MouseMove(object sender, MouseEventArgs e)
        {
            Point pointToWindow = Mouse.GetPosition(this);
            double widthEllipse = 0;
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                widthEllipse = magnifierEllipse.Width / 2;
            }
            else {
                widthEllipse = magnifierRect.Width / 2;
            }
            Canvas.SetLeft(magnifierCanvas, pointToWindow.X - widthEllipse);
            Canvas.SetTop(magnifierCanvas, pointToWindow.Y - widthEllipse);
            UpdateViewbox();
        }

        /// <summary>
        /// Grows the active shape by 4 in each direction and shifts the canvas by 2, so its centre
        /// stays in place. Growth stops once the height exceeds the primary screen's pixel height.
        /// </summary>
        public void ZoomWindowPlus()
        {
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                // The check runs before growing, so the size can end up at most 4 past the limit.
                if (magnifierEllipse.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
                    return;

                Canvas.SetLeft(magnifierCanvas, Canvas.GetLeft(magnifierCanvas) - 2);
                Canvas.SetTop(magnifierCanvas, Canvas.GetTop(magnifierCanvas) - 2);
                magnifierEllipse.Width = magnifierEllipse.Width + 4;
                magnifierEllipse.Height = magnifierEllipse.Height + 4;
            }
            else
            {
                if (magnifierRect.Height > System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height)
                    return;

                Canvas.SetLeft(magnifierCanvas, Canvas.GetLeft(magnifierCanvas) - 2);
                Canvas.SetTop(magnifierCanvas, Canvas.GetTop(magnifierCanvas) - 2);
                magnifierRect.Width = magnifierRect.Width + 4;
                magnifierRect.Height = magnifierRect.Height + 4;
            }
            UpdateViewbox();
        }

        /// <summary>
        /// Shrinks the active shape by 4 and shifts the canvas by 2 to keep the centre fixed. It
        /// stops once the width is under 240, so 240 still shrinks to 236, the smallest size.
        /// </summary>
        public void ZoomWindowMinus()
        {
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                if (magnifierEllipse.Width < 240)
                    return;

                Canvas.SetLeft(magnifierCanvas, Canvas.GetLeft(magnifierCanvas) + 2);
                Canvas.SetTop(magnifierCanvas, Canvas.GetTop(magnifierCanvas) + 2);
                magnifierEllipse.Width = magnifierEllipse.Width - 4;
                magnifierEllipse.Height = magnifierEllipse.Height - 4;
            }
            else
            {
                if (magnifierRect.Width < 240)
                    return;

                Canvas.SetLeft(magnifierCanvas, Canvas.GetLeft(magnifierCanvas) + 2);
                Canvas.SetTop(magnifierCanvas, Canvas.GetTop(magnifierCanvas) + 2);
                magnifierRect.Width = magnifierRect.Width - 4;
                magnifierRect.Height = magnifierRect.Height - 4;
            }

            UpdateViewbox();
        }

        /// <summary>
        /// Hides only the shape that is active; the other one is already hidden from the
        /// constructor.
        /// </summary>
        public void HideMagnifierEllipses()
        {
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                magnifierEllipse.Visibility = Visibility.Hidden;
            }
            else
            {
                magnifierRect.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Any WPF key press closes the zoom except on the A20T, A20C and A31 models. This is a
        /// different set of models from the one WndProc uses for raw key and mouse messages.
        /// </summary>
        private void thisWindow_KeyDown(object sender, KeyEventArgs e)
        {
            if (Common.APSla.CoolMainContent.DeviceModel == eDevicemodel.A20T ||
                Common.APSla.CoolMainContent.DeviceModel == eDevicemodel.A20C || Common.APSla.CoolMainContent.DeviceModel == eDevicemodel.A31) {
                return;
            }

            Common.APSla.CoolMainContent.screenModel = eScreenModel.None;

            //退出放大镜
            SettingManager.GetInstance().CloseFrmZoom();
        }

        /// <summary>
        /// Shows the magnifier when the pointer enters this monitor's window, and asks
        /// SettingManager to hide the zoom windows of other displays by this window's dwId.
        /// </summary>
        private void rootLayout_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                magnifierEllipse.Visibility = Visibility.Visible;
            }
            else {
                magnifierRect.Visibility = Visibility.Visible;
            }

            //隐藏不是本屏幕的窗体
            SettingManager.GetInstance().HideOtherZoomById(this._DisplayInfo.dwId);
        }

        private void rootLayout_MouseLeave(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Touch works like MouseMove: the canvas is centred on the touch point relative to this
        /// window, then the viewbox is recomputed.
        /// </summary>
        private void rootLayout_TouchMove(object sender, TouchEventArgs e)
        {
            TouchPoint pointToWindow = e.GetTouchPoint(this);
            double widthEllipse = 0;
            if (Common.APSla.CoolMainContent.bMagnifierShape == false)
            {
                widthEllipse = magnifierEllipse.Width / 2;
            }
            else {
                widthEllipse = magnifierRect.Width / 2;
            }



            Canvas.SetLeft(magnifierCanvas, pointToWindow.Position.X - widthEllipse);
            Canvas.SetTop(magnifierCanvas, pointToWindow.Position.Y - widthEllipse);
            UpdateViewbox();
        }
    }
}
