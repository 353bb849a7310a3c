/*
 * Keeps a static cache of the system's monitors and moves a screen-relative cursor point across
 * them. Init or UpdateChanageScreens fills _ptScreen by pairing each WinForms Screen with the
 * adapter of matching name from DisplayConfigHelper.GetAllScreen, taking rcScreen from
 * Screen.Bounds and rcMonitor from the adapter's device mode. Every other member only reads that
 * cache, so one of the two must run first and again after a display change. MoveInHouses and
 * MoveInHouses2 clamp a PointScreen to its screen and, when a move leaves it, convert through
 * rcMonitor coordinates to find the neighbouring screen.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace CymeTia.Helper.Screen
{
    class FormScreenUtil
    {
        /// <summary>
        /// Rebuilt in place by UpdateScreenInfos; each id is the screen's position in
        /// Screen.AllScreens plus one.
        /// </summary>
        static List<DisplayInfo> _ptScreen = new List<DisplayInfo>();

        /// <summary>
        /// Union of every rcMonitor, computed only by UpdateChanageScreens.
        /// </summary>
        static System.Drawing.Rectangle screenBound;
        public static int ScreenCount => _ptScreen.Count();

        #region 获取屏幕信息
        /// <summary>
        /// 获取系统所有显示器信息
        /// </summary>
        /// <returns>
        /// 显示器列表
        /// 建议：上层维护类实例，不要每次调用获取
        /// </returns>
        public static List<DisplayInfo> GetSysScreens()
        {
            return _ptScreen;
        }



        /// <summary>
        /// 获取所有显示器边界
        /// </summary>
        /// <returns></returns>
        public static System.Drawing.Rectangle GetScreenBound()
        {
            return screenBound;
        }


        /// <summary>
        /// 更新显示器设备
        /// </summary>
        public static void UpdateChanageScreens()
        {
            UpdateScreenInfos();
            // The union starts from an empty rectangle at the origin, so the result always covers
            // (0,0): monitors at (1920,0,1920,1080) and (3840,0,1920,1080) give (0,0,5760,1080).
            screenBound = new System.Drawing.Rectangle();
            foreach (var item in _ptScreen)
            {
                screenBound = System.Drawing.Rectangle.Union(screenBound, item.rcMonitor);
            }
        }


        /// <summary>
        /// 更新屏幕信息
        /// </summary>
        static void UpdateScreenInfos()
        {
            _ptScreen.Clear();
            System.Windows.Forms.Screen[] screen = System.Windows.Forms.Screen.AllScreens;
            // Adapters are fetched once per refresh, not once per screen.
            List<DisplayConfigHelper.WinScreenSize> allGraphic = DisplayConfigHelper.GetAllScreen();

            for (int i = 0; i < screen.Length; i++)
            {
                DisplayInfo ptDisplay = new DisplayInfo();
                ptDisplay.dwId = 1 + i;    //为方便记忆，id标号从1开始
                ptDisplay.bPrimary = screen[i].Primary;
                ptDisplay.sDeviceName = screen[i].DeviceName;
                ptDisplay.rcScreen.X = screen[i].Bounds.Left;
                ptDisplay.rcScreen.Y = screen[i].Bounds.Top;
                ptDisplay.rcScreen.Width = screen[i].Bounds.Width;
                ptDisplay.rcScreen.Height = screen[i].Bounds.Height;

                foreach (var item in allGraphic)
                {
                    // Matching is by substring and the first match wins; a screen with no matching
                    // adapter keeps a default rcMonitor.
                    if (ptDisplay.sDeviceName.Contains(item.DeviceName))
                    {
                        ptDisplay.rcMonitor.X = item.PosX;
                        ptDisplay.rcMonitor.Y = item.PosY;
                        ptDisplay.rcMonitor.Width = item.ScreenWidth;
                        ptDisplay.rcMonitor.Height = item.ScreenHeight;
                        break;
                    }
                }
                _ptScreen.Add(ptDisplay);
            }
        }

        /// <summary>
        /// 根据输入ID获取系统此ID对应的屏幕显示属性
        /// </summary>
        /// <param name="dwId">显示器ID</param>
        /// <returns>ID对应的显示器属性或系统主屏幕,异常返回主屏幕</returns>
        /// <remarks>不会返回null</remarks>
        public static DisplayInfo GetDisPlayInfo(int dwId)
        {
            // Falls back to the primary screen, or to the first entry if none is primary; an empty
            // cache makes _ptScreen[0] throw, so the screen list must already be loaded.
            DisplayInfo ptRet = _ptScreen.Find(p => p.bPrimary) ?? _ptScreen[0];//默认获取主屏
            foreach (DisplayInfo item in _ptScreen)
            {
                if (dwId == item.dwId)
                {
                    ptRet = item;
                    break;
                }
            }
            return ptRet;
        }

        /// <summary>
        /// 获取坐标点的ID
        /// </summary>
        /// <param name="x">坐标x</param>
        /// <param name="y">坐标y</param>
        /// <returns>返回坐标点所在屏幕ID</returns>
        /// <remarks>不会返回null</remarks>
        public static DisplayInfo GetPointDisPlayInfo(int x, int y)
        {
            // IsInRectangle includes Right and Bottom, so a point on a shared edge belongs to the
            // earlier screen in the list: with screens at x 0..1920 and 1920..3840, x = 1920 picks
            // the first.
            DisplayInfo ptRet = _ptScreen.Find(p => p.bPrimary) ?? _ptScreen[0];//默认获取主屏
            foreach (DisplayInfo item in _ptScreen)
            {
                if (IsInRectangle(item.rcScreen, new System.Drawing.Point(x, y)))
                {
                    ptRet = item;
                    break;
                }
            }
            return ptRet;
        }

        /// <summary>
        /// 限制光标在屏幕范围内，不跨屏
        /// </summary>
        /// <param name="ptScreen">当前光标坐标</param>
        /// <param name="offsetX">光标移动x</param>
        /// <param name="offsetY">光标移动y</param>
        /// <returns>
        ///  false 表示没有改变光标 
        /// </returns>
        public static bool MoveInHouses(ref PointScreen ptScreen, int offsetX, int offsetY)
        {
            // Returns false only for an empty cache; every other path returns true, whether or not
            // the point changed screen.
            if (!_ptScreen.Any())
            {
                return false;
            }
            int x = ptScreen.dwX + offsetX;
            int y = ptScreen.dwY + offsetY;

            bool IsFind = false;
            // An unknown dwId falls back to the first screen: the point is clamped to it and takes
            // its id.
            DisplayInfo findScreen = _ptScreen[0];
            foreach (DisplayInfo item in _ptScreen)
            {
                if (ptScreen.dwId == item.dwId)
                {
                    IsFind = true;
                    findScreen = item;
                    break;
                }
            }

            ptScreen.dwX = GetRangeX(x, findScreen.rcScreen);
            ptScreen.dwY = GetRangeY(y, findScreen.rcScreen);

            //3.没有找到屏幕时，清self
            if (!IsFind)
            {
                ptScreen.dwId = findScreen.dwId;
                return true;
            }

            //到这步说明屏幕是找得到的
            if (IsInRectangle(findScreen.rcScreen, new System.Drawing.Point(x, y))) //光标坐标还在单个屏幕范围内
            {
                ptScreen.dwX = x;
                ptScreen.dwY = y;
                return true;
            }

            //光标已经跑到屏幕外了
            int cursorX = GetDisplayX(ptScreen.dwX, findScreen) + offsetX;
            int cursorY = GetDisplayY(ptScreen.dwY, findScreen) + offsetY;
            // The clamped edge point is converted to monitor coordinates and the offset is added
            // again. Example with A having rcScreen = rcMonitor = (0,0,1920,1080) and B at
            // (1920,0,1920,1080): from x 1900 with offset 50, x 1950 clamps to 1920, maps to
            // monitor 1920, and plus 50 gives 1970. B's rcMonitor holds 1970, so the id becomes B
            // and dwX becomes GetScreenX(1970, B) = 1970. If no other screen holds the point, it
            // stays clamped on the edge.
            foreach (DisplayInfo item in _ptScreen)
            {
                if (ptScreen.dwId != item.dwId)
                {
                    if (IsInRectangle(item.rcMonitor, new System.Drawing.Point(cursorX, cursorY)))  //这是组成屏幕的矩形
                    {
                        ptScreen.dwId = item.dwId;
                        ptScreen.dwX = GetScreenX(cursorX, item);
                        ptScreen.dwY = GetScreenY(cursorY, item);
                        break;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 光标定位算法
        /// 功能： 在多屏之间移动屏幕
        /// </summary>
        /// <param name="ptScreen">当前光标对应的屏幕坐标和id，也是输出参数</param>
        /// <param name="offsetX">光标移动量X方向</param>
        /// <param name="offsetY">光标移动量在Y方向</param>
        /// <returns>ptScreen</returns>
        /// <remarks>
        /// 1.拓展显示模式，才会移出到其他屏幕
        /// 2.增量计算，屏幕的比例值扩大为光标的比例值
        /// </remarks>
        public static void MoveInHouses2(ref PointScreen ptScreen, int offsetX, int offsetY)
        {
            // An empty cache returns with nothing changed, and a single screen is only clamped,
            // never left.
            if (!_ptScreen.Any())
            {
                return;
            }
            int x = ptScreen.dwX + offsetX;
            int y = ptScreen.dwY + offsetY;

            System.Drawing.Rectangle findScreenS = _ptScreen[0].rcScreen;

            //1.只有一个屏幕时，不对外进行移操作
            if (_ptScreen.Count() == 1)
            {
                ptScreen.dwX = GetRangeX(x, findScreenS);
                ptScreen.dwY = GetRangeY(y, findScreenS);
                return;
            }
            bool IsFind = false;
            DisplayInfo findScreen = _ptScreen[0];
            foreach (DisplayInfo item in _ptScreen)
            {
                if (ptScreen.dwId == item.dwId)
                {
                    IsFind = true;
                    findScreen = item;
                    findScreenS = item.rcScreen;
                    break;
                }
            }

            ptScreen.dwX = GetRangeX(x, findScreenS);
            ptScreen.dwY = GetRangeY(y, findScreenS);

            //3.没有找到屏幕时，清self
            if (!IsFind)
            {
                ptScreen.dwId = findScreen.dwId;
                return;
            }

            //到这步说明屏幕是找得到的
            if (IsInRectangle(findScreenS, new System.Drawing.Point(x, y))) //光标坐标还在单个屏幕范围内
            {
                ptScreen.dwX = x;
                ptScreen.dwY = y;
                return;
            }

            //光标已经跑到屏幕外了
            {
                // Here the unclamped target is converted, and GetDisplayX pins anything past the
                // screen to the monitor edge. With the screens above, x 1950 becomes 1920, which
                // B's rcMonitor contains inclusively. Only dwId changes; dwX and dwY stay clamped
                // to the old screen, here 1920.
                int cursorX = GetDisplayX(x, findScreen);

                int cursorY = GetDisplayY(y, findScreen);

                foreach (DisplayInfo item in _ptScreen)
                {
                    if (ptScreen.dwId != item.dwId)
                    {
                        if (IsInRectangle(item.rcMonitor, new System.Drawing.Point(cursorX, cursorY)))  //这是组成屏幕的矩形
                        {
                            ptScreen.dwId = item.dwId;
                            break;
                        }
                    }
                }
            }
            return;
        }

        /// <summary>
        /// 点是否在屏幕中
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static bool IsShowInScreen(int x, int y)
        {
            // Uses Rectangle.Contains, which excludes Right and Bottom, unlike IsInRectangle: x =
            // 1920 on a screen (0,0,1920,1080) counts as outside here.
            foreach (DisplayInfo item in _ptScreen)
            {
                var find = item.rcScreen;
                if (find.Contains(x,y))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取范围内X,超出按照边缘计算
        /// </summary>
        /// <param name="nX">x坐标</param>
        /// <param name="rtScreen"></param>
        /// <returns></returns>
        static int GetRangeX(int nX, System.Drawing.Rectangle rtScreen)
        {
            // Clamps to [Left, Right] inclusive, where Right is one past the last pixel: on
            // (0,0,1920,1080), -5 gives 0 and 2000 gives 1920.
            int nRet = nX < rtScreen.Left ? rtScreen.Left : nX;
            if (nRet > rtScreen.Right)
            {
                nRet = rtScreen.Right;
            }
            return nRet;
        }

        /// <summary>
        /// 获取范围内y,超出按照边缘计算
        /// </summary>
        /// <param name="nY">y坐标</param>
        /// <returns></returns>
        static int GetRangeY(int nY, System.Drawing.Rectangle rtScreen)
        {
            // Same inclusive clamp on [Top, Bottom].
            int nRet = nY < rtScreen.Top ? rtScreen.Top : nY;
            if (nRet > rtScreen.Bottom)
            {
                nRet = rtScreen.Bottom;
            }
            return nRet;
        }

        /// <summary>
        /// 从屏幕获取到显示器的X坐标
        /// 支持：输入坐标为屏幕外，返回对应显示器的边界值
        /// </summary>
        /// <param name="nX">屏幕坐标</param>
        /// <param name="scrnInfo">显示器信息</param>
        /// <returns></returns>
        public static int GetDisplayX(int nX, DisplayInfo scrnInfo)
        {
            // Outside the screen the matching monitor edge is returned. Inside, the offset is
            // scaled by the width ratio with integer division, multiplying first: rcScreen
            // (0,0,1280,720) and rcMonitor (0,0,2560,1440) turn nX 640 into 640*2560/1280 = 1280.
            // A zero rcScreen width would throw on the division.
            if (nX < scrnInfo.rcScreen.Left)
            {
                return scrnInfo.rcMonitor.Left;
            }
            else if (nX <= scrnInfo.rcScreen.Right)
            {
                return (nX - scrnInfo.rcScreen.X) * scrnInfo.rcMonitor.Width / scrnInfo.rcScreen.Width + scrnInfo.rcMonitor.X;
            }
            else
            {
                return scrnInfo.rcMonitor.Right;
            }
        }

        /// <summary>
        /// 从屏幕获取到显示器的Y坐标
        /// 支持：输入坐标为屏幕外，返回对应显示器的边界值
        /// </summary>
        /// <param name="nY"></param>
        /// <param name="scrnInfo"></param>
        /// <returns></returns>
        public static int GetDisplayY(int nY, DisplayInfo scrnInfo)
        {
            // Same mapping on the vertical axis, scaled by the height ratio.
            if (nY < scrnInfo.rcScreen.Top)
            {
                return scrnInfo.rcMonitor.Top;
            }
            else if (nY <= scrnInfo.rcScreen.Bottom)
            {
                return (nY - scrnInfo.rcScreen.Y) * scrnInfo.rcMonitor.Height / scrnInfo.rcScreen.Height + scrnInfo.rcMonitor.Y;
            }
            else
            {
                return scrnInfo.rcMonitor.Bottom;
            }
        }

        /// <summary>
        /// 从显示器获取到屏幕的X坐标
        /// </summary>
        /// <param name="nX">显示器坐标</param>
        /// <param name="scrnInfo">屏幕信息</param>
        /// <returns></returns>
        static int GetScreenX(int nX, DisplayInfo scrnInfo)
        {
            // Inverse of GetDisplayX: monitor offsets are scaled by rcScreen.Width /
            // rcMonitor.Width, so 1280 on the monitor above maps back to 640. A zero rcMonitor
            // width would throw.
            if (nX < scrnInfo.rcMonitor.Left)
            {
                return scrnInfo.rcScreen.Left;
            }
            else if (nX <= scrnInfo.rcMonitor.Right)
            {
                return (nX - scrnInfo.rcMonitor.X) * scrnInfo.rcScreen.Width / scrnInfo.rcMonitor.Width + scrnInfo.rcScreen.X;
            }
            else
            {
                return scrnInfo.rcScreen.Right;
            }
        }

        /// <summary>
        /// 从显示器获取到屏幕的Y坐标
        /// </summary>
        /// <param name="nY"></param>
        /// <param name="scrnInfo"></param>
        /// <returns></returns>
        static int GetScreenY(int nY, DisplayInfo scrnInfo)
        {
            // Vertical counterpart of GetScreenX.
            if (nY < scrnInfo.rcMonitor.Top)
            {
                return scrnInfo.rcScreen.Top;
            }
            else if (nY <= scrnInfo.rcMonitor.Bottom)
            {
                return (nY - scrnInfo.rcMonitor.Y) * scrnInfo.rcScreen.Height / scrnInfo.rcMonitor.Height + scrnInfo.rcScreen.Y;
            }
            else
            {
                return scrnInfo.rcScreen.Bottom;
            }
        }

        /// <summary>
        /// 判断点pt是否在rtg矩形内
        /// </summary>
        /// <param name="rtg">矩形</param>
        /// <param name="pt">点坐标</param>
        /// <returns>
        /// True 在矩形内
        /// False 在矩形外
        /// </returns>
        private static bool IsInRectangle(System.Drawing.Rectangle retg, System.Drawing.Point pt)
        {
            // All four bounds are inclusive, so the rectangle covers Width+1 by Height+1 points.
            return ((pt.X >= retg.Left) && (pt.X <= retg.Right)) && ((pt.Y >= retg.Top) && (pt.Y <= retg.Bottom));
        }
        #endregion


        public static void Init()
        {
            // Loads the screen list but leaves screenBound empty without computing the union;
            // GetScreenBound needs UpdateChanageScreens to have run.
            screenBound = new System.Drawing.Rectangle();
            UpdateScreenInfos();
        }

    }

}
