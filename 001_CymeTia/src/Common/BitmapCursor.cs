using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32.SafeHandles;

namespace CymeTia.Common
{
    /// <summary>
    /// 用位图做鼠标光标，热点在位图中心
    /// </summary>
    public static class BitmapCursor
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct IconInfo
        {
            public bool fIcon;
            public int xHotspot;
            public int yHotspot;
            public IntPtr hbmMask;
            public IntPtr hbmColor;
        }

        [DllImport("user32.dll")]
        private static extern bool GetIconInfo(IntPtr hIcon, ref IconInfo pIconInfo);

        [DllImport("user32.dll")]
        private static extern IntPtr CreateIconIndirect(ref IconInfo icon);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        /// <summary>
        /// 光标句柄，释放时销毁光标
        /// </summary>
        private class SafeCursorHandle : SafeHandleZeroOrMinusOneIsInvalid
        {
            public SafeCursorHandle(IntPtr handle) : base(true)
            {
                SetHandle(handle);
            }

            protected override bool ReleaseHandle()
            {
                return DestroyIcon(handle);
            }
        }

        public static Cursor CreateBmpCursor(Bitmap bmp)
        {
            IntPtr hIcon = bmp.GetHicon();
            IconInfo info = new IconInfo();
            GetIconInfo(hIcon, ref info);
            info.fIcon = false;
            info.xHotspot = bmp.Width / 2;
            info.yHotspot = bmp.Height / 2;
            IntPtr hCursor = CreateIconIndirect(ref info);
            DeleteObject(info.hbmMask);
            DeleteObject(info.hbmColor);
            DestroyIcon(hIcon);
            return CursorInteropHelper.Create(new SafeCursorHandle(hCursor));
        }
    }
}
