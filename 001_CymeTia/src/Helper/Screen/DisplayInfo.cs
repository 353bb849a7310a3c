using System.Runtime.InteropServices;

namespace CymeTia.Helper.Screen
{
    /// <summary>
    /// 显示器信息
    /// </summary>
    public class DisplayInfo
    {
        /// <summary>显示器ID，从1开始</summary>
        public int dwId;
        /// <summary>是否主屏</summary>
        public bool bPrimary;
        /// <summary>设备名，如 \\.\DISPLAY1</summary>
        public string sDeviceName;
        /// <summary>屏幕区域（Windows Forms 的 Bounds）</summary>
        public System.Drawing.Rectangle rcScreen;
        /// <summary>显示器区域（显示设置的位置和分辨率）</summary>
        public System.Drawing.Rectangle rcMonitor;
    }

    /// <summary>
    /// 屏幕上的坐标点及其所在屏幕ID
    /// </summary>
    public class PointScreen
    {
        public int dwId;
        public int dwX;
        public int dwY;
    }

    /// <summary>
    /// Win32 窗口矩形
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
