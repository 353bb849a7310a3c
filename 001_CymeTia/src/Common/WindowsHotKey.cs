using System;
using System.Runtime.InteropServices;

namespace CymeTia.Common
{
    /// <summary>
    /// 全局热键
    /// </summary>
    public static class WindowsHotKey
    {
        public const int WM_LBUTTONDOWN = 0x0201;
        public const int WM_RBUTTONDOWN = 0x0204;
        public const int WM_HOTKEY = 0x0312;

        /// <summary>
        /// 热键的组合键
        /// </summary>
        [Flags]
        public enum KeyModifiers
        {
            None = 0,
            Alt = 1,
            Control = 2,
            Shift = 4,
            WindowsKey = 8,
        }

        /// <summary>
        /// 虚拟键码
        /// </summary>
        public static class VirtualKeys
        {
            public const int VK_BACK = 0x08;
            public const int VK_RETURN = 0x0D;
            public const int VK_ESCAPE = 0x1B;
            public const int VK_SPACE = 0x20;
        }

        /// <summary>
        /// 向全局原子表添加字符串，返回热键 id
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        public static extern ushort GlobalAddAtom(string lpString);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool RegisterHotKey(IntPtr hWnd, int id, KeyModifiers fsModifiers, int vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        [DllImport("kernel32.dll")]
        private static extern ushort GlobalDeleteAtom(ushort nAtom);

        /// <summary>
        /// 窗口关闭时注销它注册的热键，并删除作为热键 id 的原子
        /// </summary>
        public static void UnregisterHotKeys(IntPtr hWnd, params int[] ids)
        {
            foreach (int id in ids)
            {
                UnregisterHotKey(hWnd, id);
                GlobalDeleteAtom((ushort)id);
            }
        }
    }
}
