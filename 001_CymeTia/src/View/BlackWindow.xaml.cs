/*
 * Covers one screen with a window showing a remaining time, and closes it on a key press. The
 * constructor places the window over the screen bounds in DisplayInfo, converted from device
 * pixels to WPF units. On load it hooks the window's message procedure and registers Esc,
 * Backspace, Enter and Space as hotkeys on this window's handle. WndProc turns any of them into a
 * SettingManager request to close the black window. Closing unregisters the four ids kept in the
 * hotkey fields.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using CymeTia.Common;
using CymeTia.Helper;
using CymeTia.Helper.Screen;

namespace CymeTia.View
{
    /// <summary>
    /// BlackWindow.xaml 的交互逻辑：遮屏（黑屏），显示剩余时间
    /// </summary>
    public partial class BlackWindow : Window
    {
        private int hotkeyEsc;
        private int hotkeyBackSpace;
        private int hotkeyEnter;
        private int hotkeySpace;

        public DisplayInfo _DisplayInfo;

        public BlackWindow(DisplayInfo displayinfo)
        {
            InitializeComponent();
            _DisplayInfo = displayinfo;

            // 设备像素换算为 WPF 单位
            double scale;
            // The DPI is read from the desktop's device context, so one factor serves every
            // screen. At 144 DPI the factor is 2/3, and a 1920-pixel-wide screen becomes 1280
            // units wide.
            using (System.Drawing.Graphics g = System.Drawing.Graphics.FromHwnd(IntPtr.Zero))
                scale = 96.0 / g.DpiX;
            Left = displayinfo.rcScreen.X * scale;
            Top = displayinfo.rcScreen.Y * scale;
            Width = displayinfo.rcScreen.Width * scale;
            Height = displayinfo.rcScreen.Height * scale;
        }

        /// <summary>
        /// 设置剩余时间
        /// </summary>
        /// <param name="seconds">秒</param>
        public void SetTime(int seconds)
        {
            tb_time.Text = TimeHelper.Second2MinuteSecond(seconds);
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            RegisterHotKey();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //注销热键
            WindowsHotKey.UnregisterHotKeys(new WindowInteropHelper(this).Handle, hotkeyEsc, hotkeyBackSpace, hotkeyEnter, hotkeySpace);
        }

        private void RegisterHotKey()
        {
            WindowInteropHelper helper = new WindowInteropHelper(this);
            // The hook is added before registering, so WndProc receives the WM_HOTKEY messages
            // sent to this handle.
            HwndSource.FromHwnd(helper.Handle).AddHook(new HwndSourceHook(WndProc));

            // Each hotkey id is an atom made from a fixed name, and the same id is handed to
            // UnregisterHotKeys on closing.
            hotkeyEsc = WindowsHotKey.GlobalAddAtom("BlackEsc");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEsc, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_ESCAPE);

            hotkeyBackSpace = WindowsHotKey.GlobalAddAtom("BlackBackSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyBackSpace, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_BACK);

            hotkeyEnter = WindowsHotKey.GlobalAddAtom("BlackEnter");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeyEnter, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_RETURN);

            hotkeySpace = WindowsHotKey.GlobalAddAtom("BlackSpace");
            WindowsHotKey.RegisterHotKey(helper.Handle, hotkeySpace, WindowsHotKey.KeyModifiers.None, WindowsHotKey.VirtualKeys.VK_SPACE);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            switch (msg)
            {
                case WindowsHotKey.WM_HOTKEY:
                    int sid = wParam.ToInt32();
                    if (sid == hotkeyEsc || sid == hotkeyBackSpace || sid == hotkeyEnter || sid == hotkeySpace)
                    {//退出遮屏
                        SettingManager.GetInstance().CloseBlackWindow();
                    }
                    // Every WM_HOTKEY is marked handled, including ids other than these four, so
                    // none goes on to further processing.
                    handled = true;
                    break;
            }
            return IntPtr.Zero;
        }
    }
}
