/*
 * Shows a round magnifier as the mouse cursor over a window stretched across the whole virtual
 * screen. When loaded, the window sizes itself to all monitors, stops taking activation, registers
 * global hotkeys and takes one snapshot of the screen. Each mouse move then crops a square around
 * the pointer from that snapshot, sharpens it, scales it up into a circular lens bitmap and makes
 * that bitmap the cursor. ZoomWindowPlus and ZoomWindowMinus resize the lens in steps of 20 and
 * redraw it from a live screen copy through RefreshImg. A key press, a mouse button or any
 * registered hotkey closes the window, though for some device models key and button messages are
 * ignored, and the lens size is written back to CoolMainContent.pSize on unload.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using CymeTia.Common;
using CymeTia.Common.APSla;

#pragma warning disable 1591

namespace CymeTia.View
{
    /// <summary>
    /// ZoomWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ZoomWindow
    {
        #region 属性

        /// <summary>
        /// Top-left screen corner of the square last magnified; SetMove returns early when a newly
        /// computed corner equals it, so a move that lands on the same corner does no redraw.
        /// </summary>
        private int m_CaptureX;
        private int m_CaptureY;

        #region dll函数定义
        //获取桌面窗口的句柄
        [DllImport("user32.dll")]
        public static extern IntPtr GetDesktopWindow();

        //设置窗口参数

        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);


        #endregion

        private const int MAX = 5;

        private Graphics gpOrgin;//原始截图缓存
        private System.Drawing.Pen mPen;//描边


        private POINT mousePos;//鼠标位置
        /// <summary>
        /// Lens side in pixels. It is static, so it keeps its value between windows; Loaded
        /// replaces it from CoolMainContent.pSize and Plus and Minus change it in steps of 20.
        /// </summary>
        private static int dZoomSize = 240;
        private System.Drawing.Size se;//放大镜大小
        private Rectangle rectEdge;//绘制的范围
        private Rectangle dest;//放大镜的形状大小
        private Bitmap bOrgin;//原始截图缓存的位图
        /// <summary>
        /// Only its width and height are used, as the target size when the small captured square is
        /// drawn scaled up.
        /// </summary>
        private Bitmap bMag;
        /// <summary>
        /// Reused on every redraw; only the inside of the ellipse is ever painted, so its corners
        /// keep the transparent pixels a new Bitmap starts with and the cursor looks round.
        /// </summary>
        private Bitmap cImg;//放大镜的位图
        private float factor;

        /// <summary>
        /// Desktop window, its window DC and a compatible DC, created in Loaded and released in
        /// Unloaded.
        /// </summary>
        private IntPtr hDesk, hSrce, hDest;

        /// <summary>
        /// Atom values from GlobalAddAtom, which also serve as the hotkey ids and are passed back
        /// to UnregisterHotKeys on closing.
        /// </summary>
        private int hotkeyEsc;
        private int hotkeyUp;
        private int hotkeyDown;
        private int hotkeyBackSpace;
        private int hotkeyEnter;
        private int hotkeySpace;
        private int hotkeyLeft;
        private int hotkeyRight;

        /// <summary>
        /// Snapshot of the whole virtual screen, taken once in Loaded; SetMove crops from it, so
        /// windows that change later still show in the lens as they were at load.
        /// </summary>
        private Bitmap bitmap_;
        /// <summary>
        /// Static so the static Capture can read it; Capture therefore relies on a constructor
        /// having run first.
        /// </summary>
        private static double dpixRatio;
        #endregion
        public ZoomWindow()
        {
            InitializeComponent();
            // 96 DPI is 100% scaling, so at 144 DPI the ratio is 1.5.
            using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
                dpixRatio = g.DpiX / 96f;

        }

        private const int WS_EX_NOACTIVATE = 0X08000000;
        private const int GWL_EXSTYLE = -20;//设置几个基本参数

        #region Event
        private void WindowZoomX_Loaded(object sender, RoutedEventArgs e)
        {
            Width = SystemParameters.VirtualScreenWidth;
            Height = SystemParameters.VirtualScreenHeight;
            Top = SystemParameters.VirtualScreenTop;
            Left = SystemParameters.VirtualScreenLeft;
            // Both calls need the window handle, which exists by the time Loaded runs.
            SetWindowNoFocus();
            RegisterHotKey();
            dZoomSize = CoolMainContent.pSize;
            var z = CoolMainContent.MagnifierZoomSize;
            // Half the captured square, which is the lens size over the zoom: 240 at zoom 2 gives
            // 60 and at zoom 3 gives 40. The square starts this far left of and above the
            // pointer, so it is centred on it.
            factor = dZoomSize / (2 * z);

            se = new System.Drawing.Size(dZoomSize, dZoomSize);//缩放放大镜大小
            // The captured square is the lens size over the zoom: 120 by 120 for a 240 lens at
            // zoom 2.
            bOrgin = new Bitmap((int)(se.Width / z), (int)(se.Height / z));
            bOrgin.SetResolution(96, 96);
            bMag = new Bitmap(se.Width, se.Height);
            bMag.SetResolution(96, 96);
            gpOrgin = Graphics.FromImage(bOrgin);
            gpOrgin.CompositingQuality = CompositingQuality.HighQuality;
            gpOrgin.SmoothingMode = SmoothingMode.HighQuality;
            gpOrgin.InterpolationMode = InterpolationMode.HighQualityBicubic;
            cImg = new Bitmap(dZoomSize, dZoomSize);
            cImg.SetResolution(96, 96);
            rectEdge = new System.Drawing.Rectangle(0, 0, cImg.Width, cImg.Height);
            dest = new System.Drawing.Rectangle(0, 0, dZoomSize, dZoomSize);
            mPen = new System.Drawing.Pen(new SolidBrush(System.Drawing.Color.Gray), 2f);
            mousePos = new POINT();

            hDesk = GetDesktopWindow();
            hSrce = Win32API.GetWindowDC(hDesk);
            hDest = Win32API.CreateCompatibleDC(hSrce);

            // The snapshot is taken before any mouse move, since SetMove crops from bitmap_.
            bitmap_ = Capture();
            ImageSourceConverter imageSourceConverter = new ImageSourceConverter();


            MemoryStream ms = new MemoryStream();

            bitmap_.Save(ms, ImageFormat.Bmp);
            // Save leaves the stream at its end, so it is rewound before the converter reads it.
            ms.Position = 0;


            ImageBrush imageBrush = new ImageBrush();


            imageBrush.ImageSource = (ImageSource)imageSourceConverter.ConvertFrom(ms);
            ms.Dispose();


        }
        private void WindowZoomX_Unloaded(object sender, RoutedEventArgs e)
        {
            // Clears any cursor override so the normal pointer returns.
            System.Windows.Input.Mouse.OverrideCursor = null;
            // Stores the lens size, including changes from Plus and Minus, so the next window
            // starts with it.
            CoolMainContent.pSize = dZoomSize;
            Win32API.DeleteDC(hDest);
            Win32API.ReleaseDC(hDesk, hSrce);
        }

        private void WindowZoomX_Closing(object sender, CancelEventArgs e)
        {
            // The hotkeys registered in Loaded are released and their atoms deleted.
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyUp, hotkeyDown, hotkeyBackSpace, hotkeyEnter, hotkeySpace, hotkeyLeft, hotkeyRight);
            GC.Collect();
        }

        private void WindowZoomX_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            SetMove();
        }
        #endregion
        //截取指定区域图像
        private Bitmap crop(Bitmap src, int left, int top, int w, int h)
        {
            Rectangle cs = new Rectangle(left, top, w, h);
            Bitmap target = new Bitmap(cs.Width, cs.Height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            using (Graphics g = Graphics.FromImage(target))
            {
                g.DrawImage(src, new Rectangle(0, 0, target.Width, target.Height),
                    cs,
                    GraphicsUnit.Pixel);
            }
            return target;
        }
       /// <summary>
       /// Logical virtual-screen values are scaled to physical pixels: a 1920 wide virtual screen
       /// at ratio 1.5 gives a 2880 wide bitmap.
       /// </summary>
       public static Bitmap Capture()
        {
            Trace.WriteLine("DPI ====" + dpixRatio);
            double virtualScreenLeft = (int)SystemParameters.VirtualScreenLeft * dpixRatio;
            double virtualScreenTop = (int)SystemParameters.VirtualScreenTop * dpixRatio;
            double virtualScreenWidth = (int)SystemParameters.VirtualScreenWidth * dpixRatio;
            double virtualScreenHeight = (int)SystemParameters.VirtualScreenHeight * dpixRatio;
            Bitmap memoryImage = new Bitmap((int)virtualScreenWidth, (int)virtualScreenHeight);
            Graphics memoryGraphics;
            using (memoryGraphics = Graphics.FromImage(memoryImage))
            {
                IntPtr memoryImageDC = memoryGraphics.GetHdc();
                IntPtr hWnd = GetDesktopWindow();
                IntPtr windowDC = Win32API.GetDC(hWnd);
                // The source origin is the virtual screen's left and top, which are negative when
                // a monitor lies left of or above the primary, so pixel (0,0) of the bitmap is the
                // virtual screen's top-left corner; CaptureBlt also copies layered windows.
                Win32API.BitBlt(
                    memoryImageDC,
                    0,
                    0,
                    (int)virtualScreenWidth,
                    (int)virtualScreenHeight,
                    windowDC,
                    (int)virtualScreenLeft,
                    (int)virtualScreenTop,
                    CopyPixelOperation.SourceCopy | CopyPixelOperation.CaptureBlt);
                // The device contexts are released before the Graphics is disposed by the using
                // block.
                Win32API.ReleaseDC(hWnd, windowDC);
                memoryGraphics.ReleaseHdc();
                memoryImageDC = IntPtr.Zero;
                hWnd = IntPtr.Zero;
            }
            return memoryImage;

        }
        private void SetMove()
        {
            // !On移动代码中的要注意

            Win32API.GetCursorPos(ref mousePos);

            #region 为什么会丢屏
            // Top-left of the captured square: pointer at (500, 300) with factor 60 gives (440,
            // 240).
            int i = (int)(mousePos.X-factor);
            int j = (int)(mousePos.Y-factor);
            if (m_CaptureX == i && m_CaptureY == j)
                return;

            m_CaptureX = i;
            m_CaptureY = j;
            Trace.WriteLine(String.Format("{0}-{1}", i, j));
            #endregion

            // Screen coordinates are shifted into snapshot coordinates: with the virtual screen
            // starting at -1920 and ratio 1, screen x 440 becomes bitmap x 2360.
            double virtualScreenLeft = (int)SystemParameters.VirtualScreenLeft * dpixRatio;
            double virtualScreenTop = (int)SystemParameters.VirtualScreenTop * dpixRatio;
            var img = crop(bitmap_, (int)(m_CaptureX - virtualScreenLeft), (int)(m_CaptureY - virtualScreenTop), bOrgin.Width, bOrgin.Height);

            // Clipping to the ellipse limits drawing to the circle inside the square lens bitmap.
            GraphicsPath path = new GraphicsPath();
            path.AddEllipse(dest);
            using (Graphics gMag = Graphics.FromImage(cImg))//绘制位置
            {
                gMag.InterpolationMode = InterpolationMode.HighQualityBicubic;
                gMag.PixelOffsetMode = PixelOffsetMode.HighQuality;
                gMag.SetClip(path);
                Rectangle rect = new Rectangle(0, 0, img.Width, img.Height);
                // The cropped copy is sharpened in place before it is scaled.
                CymeTia.View.Effect.UsmSharpen(img, ref rect, 20, 80);
                // Drawing the small square at lens size is the magnification: 120 pixels stretched
                // to 240 at zoom 2.
                gMag.DrawImage(img, 0, 0, bMag.Width, bMag.Height);//将缓存的原始画质截屏缩放到自定义大小后绘制
                gMag.DrawEllipse(mPen, rectEdge);
            }
            img.Dispose();
            path.Dispose();
            // The magnified image is shown only as the mouse cursor. The window itself draws
            // nothing else. The replaced cursor is no longer in use and is destroyed.
            var oldCursor = this.Cursor;
            // A new cursor is built from cImg on every redraw.
            this.Cursor = BitmapCursor.CreateBmpCursor(cImg);
            oldCursor?.Dispose();
            GC.Collect();//强制释放内存

        }

        private void SetWindowNoFocus()
        {
            var helper = new WindowInteropHelper(this);
            // The flag is added to the current extended style, so the other extended style bits
            // stay. The window is not activated when clicked.
            SetWindowLong(helper.Handle, GWL_EXSTYLE, (IntPtr)(WindowsApi.GetWindowLong(helper.Handle, GWL_EXSTYLE) | WS_EX_NOACTIVATE));//设置窗口样式
        }
        private void RegisterHotKey()
        {
            var helper = new WindowInteropHelper(this);
            HwndSource source = HwndSource.FromHwnd(helper.Handle);
            // The hook lets WndProc receive WM_HOTKEY and the other messages sent to this window.
            source.AddHook(WndProc);
            // Each key is grabbed system-wide under its own atom id until Closing unregisters it.
            hotkeyEsc = WindowsHotKey.GlobalAddAtom("ZoomEsc");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_ESCAPE);

            hotkeyUp = WindowsHotKey.GlobalAddAtom("ZoomUp");
            // Standard virtual-key codes: 0x26 up, 0x28 down, 8 backspace, 13 enter, 32 space, 37
            // left, 39 right.
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyUp, WindowsHotKey.KeyModifiers.None, 0x26);

            hotkeyDown = WindowsHotKey.GlobalAddAtom("ZoomDown");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyDown, WindowsHotKey.KeyModifiers.None, 0x28);

            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("ZoomBackSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyBackSpace, WindowsHotKey.KeyModifiers.None, 8);

            hotkeyEnter = WindowsHotKey.GlobalAddAtom("ZoomEnter");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, 13);

            hotkeySpace = WindowsHotKey.GlobalAddAtom("ZoomSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, 32);

            hotkeyLeft = WindowsHotKey.GlobalAddAtom("ZoomLeft");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyLeft, WindowsHotKey.KeyModifiers.None, 37);


            hotkeyRight = WindowsHotKey.GlobalAddAtom("ZoomRight");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyRight, WindowsHotKey.KeyModifiers.None, 39);

        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // While the window is hidden every message passes through without effect.
            if (this.Visibility.Equals(Visibility.Hidden))
                return IntPtr.Zero;

            switch (msg)
            {
                case 0x0100://WM_KEYDOWN = 0x0100,
                case WindowsHotKey.WM_LBUTTONDOWN:
                case WindowsHotKey.WM_RBUTTONDOWN:
                case 0x0207://WM_MBUTTONDOWN = 0x0207,
                    // For the A9, A9Pro, A20C, A20T and A31 models a key press or button click
                    // leaves the window open; for any other model it resets screenModel and
                    // closes.
                    if (CoolMainContent.DeviceModel != eDevicemodel.A9 && CoolMainContent.DeviceModel != eDevicemodel.A9Pro && CoolMainContent.DeviceModel != eDevicemodel.A20C && CoolMainContent.DeviceModel != eDevicemodel.A20T && CoolMainContent.DeviceModel != eDevicemodel.A31)
                    {
                        CoolMainContent.screenModel = eScreenModel.None;
                        this.Close();
                    }
                    break;
                case WindowsHotKey.WM_HOTKEY:
                    // Whichever registered key fired, the window closes and the message is marked
                    // handled.
                    var status = wParam.ToInt32();
                    {
                        CoolMainContent.screenModel = eScreenModel.None;
                        this.Close();

                        handled = true;
                    }
                    break;
            }

            return IntPtr.Zero;
        }

        public void ZoomWindowPlus()
        {
            // The check uses greater-than, so the lens can pass the primary screen height by up to
            // 20: at height 1080 a 1080 lens grows to 1100, then stops.
            if (dZoomSize > (System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height))
            {
                return;
            }
            dZoomSize += 20;
           
            // Same derivation as in Loaded; the bitmaps and rectangles below are then rebuilt for
            // the new size.
            factor = dZoomSize / (2 * CoolMainContent.MagnifierZoomSize);
            se = new System.Drawing.Size(dZoomSize, dZoomSize);//缩放放大镜大小
            var z = CoolMainContent.MagnifierZoomSize;
            bOrgin = new Bitmap((int)(se.Width / z), (int)(se.Height / z));
            bMag = new Bitmap(se.Width, se.Height);
            gpOrgin.Dispose();
            gpOrgin = Graphics.FromImage(bOrgin);
            cImg = new Bitmap(dZoomSize, dZoomSize);
            rectEdge = new System.Drawing.Rectangle(0, 0, cImg.Width, cImg.Height);
            dest = new System.Drawing.Rectangle(0, 0, dZoomSize, dZoomSize);
            // Redraws at once, so the new size shows without waiting for a mouse move.
            RefreshImg();
        }


        public void ZoomWindowMinus()
        {
            // 240 is the smallest lens; a 260 lens shrinks to 240 and stops there.
            if (dZoomSize <= 240)
            {
                return;
            }
            dZoomSize -= 20;
            factor = dZoomSize / (2 * CoolMainContent.MagnifierZoomSize);
            se = new System.Drawing.Size(dZoomSize, dZoomSize);//缩放放大镜大小
            var z = CoolMainContent.MagnifierZoomSize;
            bOrgin = new Bitmap((int)(se.Width / z), (int)(se.Height / z));
            bMag = new Bitmap(se.Width, se.Height);
            gpOrgin.Dispose();
            gpOrgin = Graphics.FromImage(bOrgin);
            cImg = new Bitmap(dZoomSize, dZoomSize);
            rectEdge = new System.Drawing.Rectangle(0, 0, cImg.Width, cImg.Height);
            dest = new System.Drawing.Rectangle(0, 0, dZoomSize, dZoomSize);
            RefreshImg();
        }
        /// <summary>
        /// Unlike SetMove, reads the live screen at the cursor instead of the snapshot, and updates
        /// m_CaptureX and m_CaptureY, so a following move to the same corner is skipped by SetMove.
        /// </summary>
        public void RefreshImg()
        {
            #region for test
            Win32API.GetCursorPos(ref mousePos);
            m_CaptureX = (int)(mousePos.X - factor);
            m_CaptureY = (int)(mousePos.Y - factor);

            #endregion
           
            // CopyFromScreen takes screen coordinates directly, so no virtual-screen offset is
            // applied here.
            gpOrgin.CopyFromScreen(m_CaptureX, m_CaptureY, 0, 0, bOrgin.Size, CopyPixelOperation.SourceCopy);
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath();
            path.AddEllipse(dest);
            Graphics g = Graphics.FromImage(cImg);//绘制位置
            g.CompositingQuality = CompositingQuality.HighQuality;
            g.SmoothingMode = SmoothingMode.HighQuality;
            g.InterpolationMode = InterpolationMode.HighQualityBicubic;

            g.SetClip(path);
            Rectangle rect = new Rectangle(0, 0, bOrgin.Width, bOrgin.Height);
            // bOrgin is sharpened in place; the next refresh overwrites it with a fresh copy.
            CymeTia.View.Effect.UsmSharpen(bOrgin, ref rect, 20, 80);
            g.DrawImage(bOrgin, 0, 0, bMag.Width, bMag.Height);//将缓存的原始画质截屏缩放到自定义大小后绘制
            g.DrawEllipse(mPen, rectEdge);
            g.Dispose();
            path.Dispose();
            var oldCursor = this.Cursor;
            this.Cursor = BitmapCursor.CreateBmpCursor(cImg);
            oldCursor?.Dispose();
            GC.Collect();//强制释放内存

        }

        private void WindowZoomX_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {

            // Any key that reaches this handler closes the window, without the device-model check
            // in WndProc.
            CoolMainContent.screenModel = eScreenModel.None;
            this.Close();
        }
    }
}
