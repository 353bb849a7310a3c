/*
 * Reads the current Windows display configuration through user32 wrappers. One method tells
 * whether the active topology is extended. The others list every display adapter attached to the
 * desktop, with its current desktop position and pixel size. GetAllScreen re-enumerates on each
 * call and keeps no state, so GetScreen and its callers see the configuration as it is at the time
 * of the call.
 */
using DisplayWinApi;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace CymeTia.Helper.Screen
{
    public class DisplayConfigHelper
    {


        /// <summary>
        /// 当前显示拓扑是否为拓展模式
        /// </summary>
        /// <returns></returns>
        public static bool IsExternScreenModes()
        {
            // The first call only reports how many path and mode entries exist; a non-success
            // status there makes the method answer false without querying.
            uint pathCount = 0;
            uint modeCount = 0;
            uint flags = 0x00000001;
            //query active display path vs display mode buffer sizes
            if (User_32.GetDisplayConfigBufferSizes(
                    flags,
                    out pathCount,
                    out modeCount) != (uint)Win32Status.Success)
            {
                return false;
            }

            uint queryStatus = 0;
            // Each buffer is sized as the count just returned times a fixed byte size per entry.
            IntPtr displayInfoPtr = Marshal.AllocHGlobal((int)(pathCount * 72));
            IntPtr displayConfigPtr = Marshal.AllocHGlobal((int)(modeCount * 64));
            var returnCode = User_32.QueryDisplayConfig(0x00000004,
                ref pathCount, displayInfoPtr,
                ref modeCount, displayConfigPtr, out queryStatus);
            // Both buffers are released straight after the query because only the return code and
            // the topology value are read afterwards.
            Marshal.FreeHGlobal(displayInfoPtr);
            Marshal.FreeHGlobal(displayConfigPtr);

            if ((int)Win32Status.Success == returnCode && 4 == queryStatus)//查询成功，且当前拓扑为拓展模式
            {
                return true;
            }
            return false;
        }
        
        /// <summary>
        /// 获取所有屏幕配置
        /// </summary>
        /// <returns></returns>
        public static List<WinScreenSize> GetAllScreen()
        {
            var displayPaths = new List<DISPLAY_DEVICE>();

            List<WinScreenSize> screens = new List<WinScreenSize>();

            // Adapters are requested by increasing index from 0 until the enumeration call reports
            // false or throws; an exception ends the loop instead of propagating.
            bool final = false;
            int hDevNum = 0;
            while (!final)
            {
                try
                {
                    DISPLAY_DEVICE d = default(DISPLAY_DEVICE);
                    d.cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE));
                    final = !User_32.EnumDisplayDevices(null, hDevNum, ref d, 0);
                    // The attached-to-desktop check runs on every index, including the one whose
                    // call ended the loop.
                    if ((d.StateFlags & DisplayDeviceStateFlags.AttachedToDesktop) == DisplayDeviceStateFlags.AttachedToDesktop)
                    {
                        displayPaths.Add(d);
                    }
                }
                catch (Exception e)
                {
                    final = true;
                }
                hDevNum++;
            }
            displayPaths.ForEach(d =>
            {
                DEVMODE deviceMode = NewDevMode();
                // Position and size are read from the device mode filled for this adapter name,
                // and the raw state flags are kept as an int.
                User_32.EnumDisplaySettings(d.DeviceName, -1, ref deviceMode);
                screens.Add(new WinScreenSize(d.DeviceName, deviceMode.dmPosition.x, deviceMode.dmPosition.y, (int)deviceMode.dmPelsWidth, (int)deviceMode.dmPelsHeight, (int)d.StateFlags));
            });
            return screens;
        }

        /// <summary>
        /// 获取单个屏幕信息
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public static WinScreenSize GetScreen(string deviceName)
        {
            // Rebuilds the whole list and compares names exactly; FirstOrDefault yields null when
            // no attached adapter has that name.
            return GetAllScreen().Where(p => p.DeviceName == deviceName).FirstOrDefault();
        }



        static DEVMODE NewDevMode()
        {
            // Both name fields start as 31 NUL characters, and dmSize is set from the marshaled
            // size so the settings call knows the size of the struct it receives.
            DEVMODE devmode = new DEVMODE { dmDeviceName = new string(new char[31]), dmFormName = new string(new char[31]) };
            devmode.dmSize = (ushort)Marshal.SizeOf(devmode);
            return devmode;
        }

        public class WinScreenSize
        {
            public string DeviceName;

            public int PosX;
            public int PosY;
            public int ScreenWidth;
            public int ScreenHeight;
            /// <summary>
            /// 0x00000001 似乎代表主显示器
            /// </summary>
            public int StateFlags;
            public WinScreenSize(string sDevName, int nPosX, int nPosY, int nCreenWidth, int nCreenHeight,int nFlags)
            {
                this.DeviceName = sDevName;
                this.PosX = nPosX;
                this.PosY = nPosY;
                this.ScreenWidth = nCreenWidth;
                this.ScreenHeight = nCreenHeight;
                this.StateFlags = nFlags;
            }

        }

    }
}
