/*
 * Declares Win32 display interop. It provides the DISPLAY_DEVICE and DEVMODE layouts marshalled as
 * Unicode, a status enum and a state-flag enum, and user32.dll signatures for enumerating display
 * devices, reading their modes and querying the display configuration.
 */
using System;
using System.Runtime.InteropServices;

namespace DisplayWinApi
{
    /// <summary>
    /// Win32 返回码
    /// </summary>
    public enum Win32Status
    {
        /// <summary>
        /// Equals ERROR_SUCCESS, the value GetDisplayConfigBufferSizes and QueryDisplayConfig
        /// return when they succeed.
        /// </summary>
        Success = 0,
    }

    [Flags]
    public enum DisplayDeviceStateFlags : int
    {
        /// <summary>
        /// Tested as a bit, e.g. (StateFlags &amp; AttachedToDesktop) != 0 keeps only devices that
        /// are part of the desktop.
        /// </summary>
        AttachedToDesktop = 0x1,
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DISPLAY_DEVICE
    {
        /// <summary>
        /// cb must be set to Marshal.SizeOf(typeof(DISPLAY_DEVICE)) before calling
        /// EnumDisplayDevices, or the call fails.
        /// </summary>
        [MarshalAs(UnmanagedType.U4)]
        public int cb;
        /// <summary>
        /// These are inline fixed-length character buffers whose sizes (32 and 128) must match the
        /// native struct, or every later field shifts.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        [MarshalAs(UnmanagedType.U4)]
        public DisplayDeviceStateFlags StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct POINTL
    {
        public int x;
        public int y;
    }

    /// <summary>
    /// 显示设备的模式（显示器用到的字段形式）
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public ushort dmSpecVersion;
        public ushort dmDriverVersion;
        /// <summary>
        /// dmSize must be set to the marshalled size of this struct before EnumDisplaySettings,
        /// which uses it to recognise the structure.
        /// </summary>
        public ushort dmSize;
        public ushort dmDriverExtra;
        public uint dmFields;
        /// <summary>
        /// For a display, dmPosition is the monitor's top-left corner in virtual-screen
        /// coordinates, and dmPelsWidth and dmPelsHeight give its resolution.
        /// </summary>
        public POINTL dmPosition;
        public uint dmDisplayOrientation;
        public uint dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public ushort dmLogPixels;
        public uint dmBitsPerPel;
        public uint dmPelsWidth;
        public uint dmPelsHeight;
        public uint dmDisplayFlags;
        public uint dmDisplayFrequency;
        public uint dmICMMethod;
        public uint dmICMIntent;
        public uint dmMediaType;
        public uint dmDitherType;
        public uint dmReserved1;
        public uint dmReserved2;
        public uint dmPanningWidth;
        public uint dmPanningHeight;
    }

    public static class User_32
    {
        [DllImport("user32.dll")]
        public static extern int GetDisplayConfigBufferSizes(uint flags, out uint numPathArrayElements, out uint numModeInfoArrayElements);

        /// <summary>
        /// Both counts are in/out: pass the sizes from GetDisplayConfigBufferSizes along with
        /// buffers allocated for that many elements, and the call sets them to the number actually
        /// written.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int QueryDisplayConfig(uint flags, ref uint numPathArrayElements, IntPtr pathArray,
            ref uint numModeInfoArrayElements, IntPtr modeInfoArray, out uint currentTopologyId);

        /// <summary>
        /// A null lpDevice enumerates adapters by index, and an adapter's DeviceName enumerates its
        /// monitors; the call returns false once iDevNum passes the last device.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplayDevices(string lpDevice, int iDevNum, ref DISPLAY_DEVICE lpDisplayDevice, int dwFlags);

        /// <summary>
        /// modeNum -1 (ENUM_CURRENT_SETTINGS) reads the mode currently in use rather than one entry
        /// from the list of supported modes.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern bool EnumDisplaySettings(string deviceName, int modeNum, ref DEVMODE devMode);
    }
}
