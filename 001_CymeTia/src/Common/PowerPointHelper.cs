using System;
using System.Runtime.InteropServices;
using CymeTia.Helper.Screen;

namespace CymeTia.Common
{
    /// <summary>
    /// 幻灯片放映状态
    /// </summary>
    public enum SliderStatus
    {
        /// <summary>未放映</summary>
        eSlider_None,
        /// <summary>全屏放映</summary>
        eSlider_Play,
        /// <summary>演示者视图放映</summary>
        eSlider_Presenter,
    }

    /// <summary>
    /// PowerPoint 放映检测：按窗口类名查找放映窗口
    /// </summary>
    public static class PowerPointHelper
    {
        /// <summary>放映窗口的类名</summary>
        private const string SlideShowClass = "screenClass";
        /// <summary>演示者视图窗口的类名</summary>
        private const string PresenterClass = "PodiumParent";

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll")]
        private static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);

        /// <summary>
        /// 是否全屏放映中
        /// </summary>
        public static bool IsPlaySlider()
        {
            return FindWindow(SlideShowClass, null) != IntPtr.Zero;
        }

        /// <summary>
        /// 放映状态，放映时 rect 为放映窗口的区域
        /// </summary>
        public static SliderStatus GetPlaySlider(ref RECT rect)
        {
            IntPtr hWnd = FindWindow(SlideShowClass, null);
            if (hWnd == IntPtr.Zero || !GetWindowRect(hWnd, out rect))
            {
                return SliderStatus.eSlider_None;
            }
            return FindWindow(PresenterClass, null) != IntPtr.Zero ? SliderStatus.eSlider_Presenter : SliderStatus.eSlider_Play;
        }
    }
}
