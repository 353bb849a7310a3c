/*
 * Covers one screen with an ink canvas for drawing marks, using the pen color and width from
 * CoolMainContent. When the window is created with bDown true, a 200 ms timer presses the left
 * mouse button through mouse_event if the cursor is on this window's screen. While that press is
 * held, moving the mouse draws. initMouse releases a press made this way, and SetMouseModel also
 * stops later automatic presses.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper.Screen;

namespace CymeTia.View
{
    /// <summary>
    /// DrawingWindow.xaml 的交互逻辑：标记笔，在屏幕上画线
    /// </summary>
    public partial class DrawingWindow : Window
    {
        private const int MOUSEEVENTF_LEFTDOWN = 0x0002;
        private const int MOUSEEVENTF_LEFTUP = 0x0004;

        public DisplayInfo _DisplayInfo;
        /// <summary>
        /// 是否由程序按下鼠标画线（设备长按画笔）；否则由鼠标自己的按键画线
        /// </summary>
        private bool bDown;
        /// <summary>
        /// 本窗口按下了鼠标左键，尚未抬起
        /// </summary>
        private bool bMouseDown = false;
        private DispatcherTimer mouseDownTimer;

        public DrawingWindow(DisplayInfo displayinfo, bool bDown)
        {
            InitializeComponent();
            _DisplayInfo = displayinfo;
            this.bDown = bDown;

            // 设备像素换算为 WPF 单位
            double scale = 96.0 / System.Drawing.Graphics.FromHwnd(IntPtr.Zero).DpiX;
            Left = displayinfo.rcScreen.X * scale;
            Top = displayinfo.rcScreen.Y * scale;
            Width = displayinfo.rcScreen.Width * scale;
            Height = displayinfo.rcScreen.Height * scale;

            UpdateColor();

            // 窗口显示后再按下鼠标，按键才落在画布上
            mouseDownTimer = new DispatcherTimer();
            mouseDownTimer.Interval = TimeSpan.FromMilliseconds(200);
            mouseDownTimer.Tick += MouseDownTimer_Tick;
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            //窗口不获取焦点，翻页键仍发给放映窗口
            var hwnd = (new WindowInteropHelper(this)).Handle;
            // -20 is GWL_EXSTYLE and 0x08000000 is WS_EX_NOACTIVATE, ORed onto the existing
            // extended style.
            WindowsApi.SetWindowLong(hwnd, -20, (IntPtr)(WindowsApi.GetWindowLong(hwnd, -20) | 0x08000000));
            StartMouseDownTimer();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            mouseDownTimer.Stop();
        }

        /// <summary>
        /// 启动定时器：稍后按下鼠标左键开始画线
        /// </summary>
        public void StartMouseDownTimer()
        {
            if (!bDown)
                return;
            // Stopping before starting restarts the 200 ms interval, so repeated calls delay a
            // single press rather than queue several.
            mouseDownTimer.Stop();
            mouseDownTimer.Start();
        }

        private void MouseDownTimer_Tick(object sender, EventArgs e)
        {
            // The timer acts once: it stops on its first tick.
            mouseDownTimer.Stop();
            // 每块屏幕一个窗口，只由光标所在屏幕的窗口按下
            var pos = System.Windows.Forms.Cursor.Position;
            // Cursor position and rcScreen are both device pixels, so no scaling is needed.
            // bMouseDown prevents a second press while one is held.
            if (!bMouseDown && _DisplayInfo.rcScreen.Contains(pos.X, pos.Y))
            {
                WindowsApi.mouse_event(MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
                bMouseDown = true;
            }
        }

        /// <summary>
        /// 恢复鼠标：抬起本窗口按下的左键
        /// </summary>
        public void initMouse()
        {
            mouseDownTimer.Stop();
            // A release is sent only if this window made the press, so it does not send an
            // unmatched button-up.
            if (bMouseDown)
            {
                WindowsApi.mouse_event(MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
                bMouseDown = false;
            }
        }

        /// <summary>
        /// 鼠标模式：之后由鼠标自己的按键画线
        /// </summary>
        public void SetMouseModel()
        {
            initMouse();
            // With bDown false, later StartMouseDownTimer calls return at once.
            bDown = false;
        }

        /// <summary>
        /// 清除标记
        /// </summary>
        public void ClearLines()
        {
            inkCanvas.Strokes.Clear();
        }

        /// <summary>
        /// 画笔颜色和粗细取自设置
        /// </summary>
        public void UpdateColor()
        {
            inkCanvas.DefaultDrawingAttributes.Color = CoolMainContent.PenColor;
            inkCanvas.DefaultDrawingAttributes.Width = CoolMainContent.PenWidth;
            inkCanvas.DefaultDrawingAttributes.Height = CoolMainContent.PenWidth;
        }
    }
}
