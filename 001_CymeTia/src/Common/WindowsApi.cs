using System;
using System.Runtime.InteropServices;

namespace CymeTia.Common
{
    /// <summary>
    /// 窗口样式与模拟鼠标用到的 Win32 函数
    /// </summary>
    public static class WindowsApi
    {
        [DllImport("user32.dll")]
        public static extern int SetWindowLong(IntPtr hWnd, int nIndex, IntPtr dwNewLong);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        public static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);
    }
}
