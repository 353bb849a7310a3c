/*
 * Manages the application's full-screen overlay windows (screen blackout, zoom, spotlight,
 * background blur, laser pointer, drawing, and a logo shown over a running PowerPoint slide show),
 * one window per display from the cached display list. Each feature follows the same pattern: an
 * Open method closes any windows already in its list, creates and shows one window per display,
 * stores them in that feature's list and usually reports the feature through HttpHelper. Later
 * calls (zoom, colour, hide the indicator on other screens) fan out to every window in that list,
 * and a Close method closes them all and clears the list. A change in display settings closes
 * every overlay. A background thread polls PowerPoint and shows or closes the logo window through
 * the WPF dispatcher.
 */
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using CymeTia.Common;
using CymeTia.Common.APSla;
using CymeTia.Helper;
using CymeTia.Helper.Screen;
using Point = System.Windows.Point;
using Rectangle = System.Drawing.Rectangle;

#endregion

namespace CymeTia.View
{
   /// <summary>
   /// Holds one list of overlay windows per feature, plus a countdown timer and a logo window.
   /// Callers normally reach it through GetInstance, so all the lists are shared by every caller.
   /// </summary>
   public class SettingManager
    {
        #region 变量
        //遮屏窗口Dialog列表
        private List<BlackWindow> BlackScreenList = new List<BlackWindow>();
        //聚焦窗口Dialog列表
        private List<FrmZoom> FrmZoomList = new List<FrmZoom>();
        //聚光灯窗口Dialog列表
        private List<FrmHighLight> FrmHighLightList = new List<FrmHighLight>();
        //激光灯窗口Dialog列表
        private List<LaserWindow> LaserWindowList = new List<LaserWindow>();
        //标记Dialog列表
        private List<DrawingWindow> DrawingWindowList = new List<DrawingWindow>();
        //背景虚化窗口Dialog列表
        private List<FrmBlurWindow> FrmBlurWindowList = new List<FrmBlurWindow>();
        //朗读窗口
        private ShowLogoWindow showLogoWindow;
        //激光定时时间
        private int iTimingStepDown;

        //倒计时控件
        private DispatcherTimer countDown;

        /// <summary>
        /// 系统所有屏幕信息
        /// </summary>
        private List<Helper.Screen.DisplayInfo> sysScreens = new List<Helper.Screen.DisplayInfo>();

        /// <summary>
        /// 是否已全屏放映
        /// </summary>
        public static bool IsPlaySliderFlag { get; set; }

        #endregion 变量

        #region 单例&构造函数

        /// <summary>
        ///     静态单例类
        /// </summary>
        private static SettingManager _instance;

        /// <summary>
        /// Loads the display list once at construction, so every Open method sizes its windows from
        /// this snapshot until it is reloaded.
        /// </summary>
        public SettingManager()
        {
            Helper.Screen.FormScreenUtil.UpdateChanageScreens();
            sysScreens = Helper.Screen.FormScreenUtil.GetSysScreens();//获取显示器列表
            // Each constructed instance subscribes to this static event and nothing here
            // unsubscribes, so the instance stays referenced by the event for the life of the
            // process.
            Microsoft.Win32.SystemEvents.DisplaySettingsChanged += SystemEvents_DisplaySettingsChanged;
        }

        /// <summary>
        /// Lazily creates the shared instance on the first call and returns that same object on
        /// every later call.
        /// </summary>
        public static SettingManager GetInstance()
        {
            if (_instance == null)
            {
                _instance = new SettingManager();
            }
            return _instance;
        }
        #endregion 单例&构造函数

        /// <summary>
        /// 屏幕变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SystemEvents_DisplaySettingsChanged(object sender, EventArgs e)
        {
            // Every overlay was built for the previous display layout, so all of them are closed
            // rather than moved.
            UpdateScreenChanage();
        }

        /// <summary>
        /// Returns the cached list object itself, not a copy, so a caller that changes it changes
        /// what every Open method iterates.
        /// </summary>
        public List<Helper.Screen.DisplayInfo> GetAllScreen()
        {
            return sysScreens;
        }
        #region 通用(PPT)
        /// <summary>
        /// 初始化定
        /// </summary>
        public void InitialTimers()
        {
            // Reloads the display list before the polling thread starts, so the logo and overlays
            // start from the current layout.
            Helper.Screen.FormScreenUtil.UpdateChanageScreens();
            sysScreens = Helper.Screen.FormScreenUtil.GetSysScreens();//获取显示器列表

            // Each call starts another endless polling thread. It is a background thread, so it
            // does not keep the process alive after the application closes.
            new Thread(()=> {
                ShowPPTLogoWin();
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// 更新显示器改变
        /// </summary>
        public void UpdateScreenChanage()
        {
            // Refreshes the helper's screen data, then closes every overlay window and the logo
            // window.
            Helper.Screen.FormScreenUtil.UpdateChanageScreens();
            CloseLogoWindow();
            CloseBlackWindow();
            CloseDrawWindow();

            CloseFrmBlurWindow();
            CloseFrmHighLight();
            CloseFrmZoom();
            CloseLaserWindow();
            // Clears the current screen mode so the rest of the application sees no overlay as
            // active after the layout change.
            CoolMainContent.screenModel = eScreenModel.None;
        }

        /// <summary>
        /// 显示PPT 提示
        /// </summary>
        private void ShowPPTLogoWin()
        {
            // Runs forever on the background thread and re-checks every 1.5 seconds. When either
            // flag is false, a pass shows and closes nothing, so the logo window stays as it was.
            while (true)
            {
                // 朗读窗口启动提示
                if (CoolMainContent.IsPPTLogo && CoolMainContent.bUsbConnected)
                {
                    // Refreshes the static IsPlaySliderFlag as a side effect. If no slide show is
                    // running, the logo is closed.
                    if (!UpdatePlaySlider())//初始化全屏放映状态
                    {
                        CloseLogoWindow();
                    }
                    else
                    {
                        RECT rECT = new RECT();//窗口区域
                        // Fills rECT with the slide-show window area. That area is used only if
                        // the status is a playing or presenter view.
                        var status = PowerPointHelper.GetPlaySlider(ref rECT);
                        if (status == SliderStatus.eSlider_Play
                            || status == SliderStatus.eSlider_Presenter)
                        {
                            // This runs on the polling thread. ShowLogoWindow only checks the file
                            // here and queues the window work to the UI thread.
                            ShowLogoWindow(rECT);
                        }
                        else
                        {
                            CloseLogoWindow();
                        }
                    }
                }
                // The poll interval: a slide show that starts or ends is picked up within about
                // 1.5 seconds.
                Thread.Sleep(1500);
            }
        }


        /// <summary>
        /// 是否全屏放映中
        /// </summary>
        /// <returns></returns>
        private bool UpdatePlaySlider()
        {
            // The value is stored in a static property, so other code can read the latest poll
            // result without calling PowerPoint again.
            IsPlaySliderFlag = PowerPointHelper.IsPlaySlider();
            return IsPlaySliderFlag;
        }

        /// <summary>
        /// 朗读窗口
        /// </summary>
        /// <param name="rECT">全屏放映的窗口</param>
        public void ShowLogoWindow(RECT rECT)
        {
            //文件判空
            if (!System.IO.File.Exists(CoolMainContent.LogoFilePath))
            {
                // A missing logo file means nothing is queued, and any window that is already open
                // stays as it is.
                return;
            }

            // BeginInvoke queues the work to the UI thread without waiting, so the polling thread
            // never blocks on the window.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The rectangle is used only when the window is first created. While it exists,
                // later calls at most show it again, and a changed slide-show area has no effect
                // until the window is closed.
                if (showLogoWindow == null)
                {
                    showLogoWindow = new ShowLogoWindow(CoolMainContent.LogoFilePath, rECT);
                }
                // The poll calls this every 1.5 seconds, so an already visible window returns here
                // instead of calling Show again.
                if (showLogoWindow.Visibility == Visibility.Visible)
                {
                    return;
                }

                showLogoWindow.Show();
            }));
        }

        /// <summary>
        /// 关闭朗读窗口
        /// </summary>
        public void CloseLogoWindow()
        {
            // Also marshalled to the UI thread, so both the polling thread and UI code can call
            // it. Close and Show requests run in the order they were queued.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (showLogoWindow != null)
                {
                    showLogoWindow.Close();
                    // Dropping the reference makes the next ShowLogoWindow create a new window
                    // with the current slide-show rectangle.
                    showLogoWindow = null;
                }
            }));
        }

        #endregion 通用(PPT)

        #region 遮屏操作

        /// <summary>
        ///  重置定时
        /// </summary>
        public void OpenBlackWindow()
        {
            // Closing first stops the old timer and windows, so only one blackout set and
            // countdown exist at a time.
            if (BlackScreenList.Count > 0)
            {
                CloseBlackWindow();
            }

            // Converts the configured minutes to seconds. For example, 5 minutes gives 300, and
            // CountDown_Tick lowers this value by one each second.
            iTimingStepDown = (CoolMainContent.nBlackCountDownTime * 60);

            // One blackout window per display, each starting with the full number of seconds
            // shown.
            foreach (var winScreenInfo in sysScreens)//多屏显示
            {
                BlackWindow blackWindow = new BlackWindow(winScreenInfo);//多个屏幕打开多个遮屏
                blackWindow.Show();
                BlackScreenList.Add(blackWindow);
                blackWindow.SetTime(iTimingStepDown);
            }
            // A new timer and a new handler subscription are created on each open. The previous
            // timer was stopped in CloseBlackWindow.
            countDown = new DispatcherTimer();
            countDown.Tick += CountDown_Tick; //事件赋值
            countDown.Interval = TimeSpan.FromSeconds(1);//每1秒触发

            // When the countdown option is off, the timer is created but never started, so the
            // blackout stays until CloseBlackWindow is called. The report below is sent in both
            // cases, even with no displays.
            if (CoolMainContent.IsBlackCountDown)
            {
                countDown.Start();
            }
            //设置上报
            HttpHelper.GetInstance().ReportDeviceFunction(
                    HttpHelper.FunctionType.BlackScreen,
                    CoolMainContent.loginViewModel.DeviceSn,
                    CoolMainContent.loginViewModel.DeviceType
                    );
        }

        /// <summary>
        /// 倒计时控制定时: 1s
        /// </summary>
        /// <param name="sender">DispatcherTimer</param>
        /// <param name="e">DispatcherTimer</param>
        private void CountDown_Tick(object sender, EventArgs e)
        {
            // The windows show 0 for one full tick before closing. Starting at 300, the value
            // reaches 0 after 300 ticks, and the 301st tick closes them.
            if (iTimingStepDown == 0)
            {
                if (countDown != null)
                {
                    countDown.Stop();
                }
                // The screen mode is cleared only when the timer runs out. A direct call to
                // CloseBlackWindow leaves it unchanged.
                CoolMainContent.screenModel = eScreenModel.None;
                CloseBlackWindow();
            }
            else
            {
                // Every blackout window gets the new value, so all displays show the same
                // remaining seconds.
                iTimingStepDown--;

                if (BlackScreenList.Count > 0)
                {
                    foreach (var p in BlackScreenList)
                    {
                        p.SetTime(iTimingStepDown);
                    }
                }
            }
        }

        /// <summary>
        /// Lets callers tell whether a blackout is currently open: zero means none.
        /// </summary>
        public int GetBlackWindoeCount()
        {
            return BlackScreenList.Count;
        }

        /// <summary>
        /// 关闭遮屏窗口
        /// </summary>
        public void CloseBlackWindow()
        {
            // The timer is stopped even when no windows are open, so a stray tick cannot act on an
            // empty list.
            if (countDown != null)
            {
                countDown.Stop();
            }

            // The list is cleared after the loop, not inside it, because changing a List<T> while
            // enumerating it throws.
            if (BlackScreenList.Count > 0)
            {
                foreach (var p in BlackScreenList)
                {
                    p.Close();
                }
                BlackScreenList.Clear();
            }
        }

        #endregion 遮屏操作

        #region 聚焦操作

        /// <summary>
        /// 截屏
        /// </summary>
        /// <returns>截屏内容</returns>
        public Bitmap CaptureScreen()
        {
            try
            {
                // Starts from an empty rectangle at (0,0), so Union always includes the origin
                // along with every display.
                Rectangle rc = new Rectangle();
                foreach (var item in sysScreens)
                {
                    // For example, 1920x1080 displays at (0,0) and (-1920,0) give
                    // (-1920,0,3840,1080). The code then copies from x=-1920 into a 3840x1080
                    // bitmap.
                    rc = Rectangle.Union(rc, item.rcMonitor);
                }
                var x = Convert.ToInt32(rc.Left);
                var y = Convert.ToInt32(rc.Top);

                // One 24-bit bitmap covers the whole virtual desktop. The caller owns it and must
                // dispose it.
                var bitmap = new Bitmap(Convert.ToInt32(rc.Width), Convert.ToInt32(rc.Height), PixelFormat.Format24bppRgb);
                using (var g = Graphics.FromImage(bitmap))
                {
                    g.SmoothingMode = SmoothingMode.HighSpeed;
                    g.CompositingQuality = CompositingQuality.HighSpeed;
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.PixelOffsetMode = PixelOffsetMode.HighSpeed;
                    // Copies the union area from the screen to the bitmap's top-left, so a pixel
                    // at desktop (x,y) lands at (x-rc.Left, y-rc.Top).
                    g.CopyFromScreen(x, y, 0, 0, new System.Drawing.Size(rc.Width, rc.Height), CopyPixelOperation.SourceCopy);
                }
                return bitmap;
            }
            catch (Exception)
            {
            }
            // Any exception during capture gives null. Both callers check for null before opening
            // windows.
            return null;
        }
        /// <summary>
        ///     打开聚焦窗口
        /// </summary>
        public void OpenFrmZoom()
        {
            // Existing zoom windows are closed before capturing, so an old zoom overlay does not
            // end up in the new screenshot.
            if (FrmZoomList.Count > 0)
            {
                CloseFrmZoom();
            }
            // The capture is taken before any zoom window is shown, so the overlays do not appear
            // in the image.
            // A failed capture returns null, and then no zoom window is opened.
            Bitmap bitmap = CaptureScreen();
            // No displays, or a failed capture, opens nothing and sends no report.
            if (sysScreens.Count > 0 && bitmap != null)
            {
                foreach (var winScreenInfo in sysScreens)//多屏显示
                {
                    FrmZoom frmZoom = new FrmZoom(winScreenInfo, bitmap);
                    frmZoom.Show();
                    FrmZoomList.Add(frmZoom);
                }
                // All windows are built and shown before the shared bitmap is disposed. Anything
                // that uses the bitmap after construction would meet a disposed object.
                bitmap.Dispose();
                // Maximizing runs only after every zoom window has been shown.
                foreach (var item in FrmZoomList)
                {
                    //设置窗口位置
                    item.SetWindowMaximized();
                }
                //设置上报
                Helper.HttpHelper.GetInstance().ReportDeviceFunction(
                    Helper.HttpHelper.FunctionType.Magnifier,
                    CoolMainContent.loginViewModel.DeviceSn,
                    CoolMainContent.loginViewModel.DeviceType
                    );
            }
        }
        /// <summary>
        ///     隐藏其他屏幕的十字线
        /// </summary>
        /// <param name="dwId"></param>
        public void HideOtherZoomById(int dwId)
        {
            // Every window except the one on display dwId hides its indicator. With displays 1 and
            // 2, passing 2 hides it on display 1 only.
            foreach (FrmZoom p in FrmZoomList)
            {
                if (p._DisplayInfo.dwId != dwId)
                {
                    //隐藏控件
                    p.HideMagnifierEllipses();
                }
            }
        }
      
        /// <summary>
        ///     聚焦窗口缩小
        /// </summary>
        public void ZoomWindowMinus()
        {
            // Queued to the UI thread, so the zoom step can be requested from any thread. An empty
            // list makes it a no-op.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (FrmZoomList.Count > 0)
                {
                    foreach (var p in FrmZoomList)
                    {
                        p.ZoomWindowMinus();
                    }
                }
            }));
        }

        /// <summary>
        ///     聚焦窗口放大
        /// </summary>
        public void ZoomWindowPlus()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (FrmZoomList.Count > 0)
                {
                    foreach (var p in FrmZoomList)
                    {
                        p.ZoomWindowPlus();
                    }
                }
            }));
        }
        /// <summary>
        ///     关闭聚焦窗口
        /// </summary>
        public void CloseFrmZoom()
        {
            // Each window is hidden and then closed, and the list is emptied so a later
            // OpenFrmZoom starts fresh.
            if (FrmZoomList.Count > 0)
            {
                foreach (FrmZoom p in FrmZoomList)
                {
                    p.Hide();
                    p.Close();
                }
                FrmZoomList.Clear();
            }
        }
        #endregion
        #region 聚光灯
        /// <summary>
        ///     打开聚光灯窗口
        /// </summary>
        public void OpenFrmHighLight()
        {
            //背景虚化
            if (CoolMainContent.bgVirtual)
            {
                // With background blur enabled, the spotlight command opens blur windows instead,
                // and no spotlight windows or spotlight report are created.
                OpenFrmBlurWindow();
                return;
            }
            // Only one spotlight set exists at a time. The close below takes the blur branch when
            // bgVirtual is set.
            if (FrmHighLightList.Count > 0)
            {
                CloseFrmHighLight();
            }

            if (sysScreens.Count > 0)
            {
                foreach (var winScreenInfo in sysScreens)//多屏显示
                {
                    FrmHighLight frmHighLight = new FrmHighLight(winScreenInfo);
                    frmHighLight.Show();
                    FrmHighLightList.Add(frmHighLight);
                }
                //设置上报
                Helper.HttpHelper.GetInstance().ReportDeviceFunction(
                    Helper.HttpHelper.FunctionType.Spotlight,
                    CoolMainContent.loginViewModel.DeviceSn,
                    CoolMainContent.loginViewModel.DeviceType
                    );
            }
        }
        /// <summary>
        ///     隐藏其他屏幕的十字线
        /// </summary>
        /// <param name="dwId"></param>
        public void HideOtherHighLightById(int dwId)
        {
            foreach (FrmHighLight p in FrmHighLightList)
            {
                if (p._DisplayInfo.dwId != dwId)
                {
                    //隐藏控件
                    p.HideHighLightEllipses();
                }
            }
        }
        /// <summary>
        /// 移动窗口
        /// </summary>
        public void MoveFrmHighLight() {
            // Spotlight windows are moved only in normal mode. In blur mode this does nothing.
            if (!CoolMainContent.bgVirtual&&FrmHighLightList.Count > 0)
            {
                foreach (var p in FrmHighLightList)
                {
                    p.ShotWindowMove();
                }
            }
        }
        /// <summary>
        ///     聚光灯窗口缩小
        /// </summary>
        public void ShotWindowMinus()
        {
            // The resize, plus and close commands all check bgVirtual the same way, so each one
            // acts on blur windows when it is set and on spotlight windows otherwise.
            if (CoolMainContent.bgVirtual)
            {
                BlurWindowMinus();
                return;
            }
            if (FrmHighLightList.Count > 0)
            {
                foreach (var p in FrmHighLightList)
                {
                    p.ShotWindowMinus();
                }
            }
        }

        /// <summary>
        ///     聚光灯窗口放大
        /// </summary>
        public void ShotWindowPlus()
        {
            if (CoolMainContent.bgVirtual)
            {
                BlurWindowPlus();
                return;
            }
            if (FrmHighLightList.Count > 0)
            {
                foreach (var p in FrmHighLightList)
                {
                    p.ShotWindowPlus();
                }
            }
        }
        /// <summary>
        ///     关闭聚光灯窗口
        /// </summary>
        public void CloseFrmHighLight()
        {
            // In blur mode only the blur windows close, and the spotlight list is left untouched.
            if (CoolMainContent.bgVirtual)
            {
                CloseFrmBlurWindow();
                return;
            }
            if (FrmHighLightList.Count > 0)
            {
                foreach (FrmHighLight p in FrmHighLightList)
                {
                    p.Close();
                }
                FrmHighLightList.Clear();
            }
        }
        #endregion
        #region 激光笔
        public void OpenLaserWindow()
        {
            // Reopening closes the previous laser windows, so each display has at most one.
            if (LaserWindowList.Count > 0)
            {
                CloseLaserWindow();
            }

            // Unlike the other features, the report is sent before the windows are created, but
            // still only when at least one display is known.
            if (sysScreens.Count > 0)
            {
                //设置上报
                Helper.HttpHelper.GetInstance().ReportDeviceFunction(Helper.HttpHelper.FunctionType.DigitalLaser,
                    CoolMainContent.loginViewModel.DeviceSn, CoolMainContent.loginViewModel.DeviceType);
                // One laser window per display, each given that display's info.
                foreach (var winScreenInfo in sysScreens)
                {
                    LaserWindow laserWindow = new LaserWindow(winScreenInfo);
                    laserWindow.Show();
                    LaserWindowList.Add(laserWindow);
                }
            }
        }

        /// <summary>
        /// Keeps the laser indicator only on display dwId and hides it on every other laser window.
        /// </summary>
        public void HideLaserEllipse(int dwId)
        {
            foreach (var p in LaserWindowList)
            {
                if (p._DisplayInfo.dwId != dwId)
                {
                    p.HideLaserEllipses();
                }
            }
        }

        /// <summary>
        /// Each of these forwards the call to every laser window in turn. With no laser windows
        /// open they do nothing.
        /// </summary>
        public void LaserXWindowMinus()
        {
            if (LaserWindowList.Count > 0)
            {
                foreach (var p in LaserWindowList)
                {
                    p.LaserXWindowMinus();
                }
            }
        }

        public void LaserXWindowPlus()
        {
            if (LaserWindowList.Count > 0)
            {
                foreach (var p in LaserWindowList)
                {
                    p.LaserXWindowPlus();
                }
            }
        }

        /// <summary>
        /// Applies the current laser colour setting to every open laser window.
        /// </summary>
        public void UpdateColor()
        {
            if (LaserWindowList.Count > 0)
            {
                foreach (var p in LaserWindowList)
                {
                    p.UpdateColor();
                }
            }
        }

        /// <summary>
        /// Closes every laser window and empties the list, so the next open starts clean.
        /// </summary>
        public void CloseLaserWindow()
        {
            if (LaserWindowList.Count > 0)
            {
                foreach (var p in LaserWindowList)
                {
                    p.Close();
                }
                LaserWindowList.Clear();
            }
        }
        #endregion 激光笔

        #region 标记笔操作

        /// <summary>
        ///  开启标记窗口
        /// </summary>
        public void OpenDrawWindow(bool bDown = true)
        {
            // Reopening replaces the whole drawing set, so lines drawn in the old windows are
            // lost.
            if (DrawingWindowList.Count > 0)
            {
                CloseDrawWindow();
            }

            if (sysScreens.Count > 0)
            {
                foreach (var winScreenInfo in sysScreens)//多屏显示
                {
                    // bDown is passed unchanged to every drawing window and defaults to true.
                    DrawingWindow drawingWindow = new DrawingWindow(winScreenInfo, bDown);
                    drawingWindow.Show();
                    DrawingWindowList.Add(drawingWindow);
                }
                //设置上报
                Helper.HttpHelper.GetInstance().ReportDeviceFunction(
                    Helper.HttpHelper.FunctionType.Marking,
                    CoolMainContent.loginViewModel.DeviceSn,
                    CoolMainContent.loginViewModel.DeviceType
                    );
            }
        }

        /// <summary>
        /// 启动定时器
        /// </summary>
        public void StartMouseDownTimer()
        {
            // Starts the mouse-down timer in each drawing window. With none open it does nothing.
            if (DrawingWindowList.Count > 0)
            {
                foreach (var p in DrawingWindowList)
                {
                    p.StartMouseDownTimer();
                }
            }
        }

        /// <summary>
        /// 绘画窗口的数量
        /// </summary>
        /// <returns></returns>
        public int GetDrawingWindoeCount()
        {
            // Zero means no drawing overlay is open.
            return DrawingWindowList.Count;
        }

        /// <summary>
        /// 关闭绘画窗口
        /// </summary>
        public void CloseDrawWindow()
        {
            // Nothing happens when the list is already empty.
            if (DrawingWindowList.Count > 0)
            {
                foreach (var p in DrawingWindowList)
                {
                    // initMouse runs on each window before Close, and the list is cleared only
                    // after every window has been closed.
                    p.initMouse();
                    p.Close();
                }
                DrawingWindowList.Clear();
            }
        }

        /// <summary>
        /// 绘图模式
        /// </summary>
        public void SetMouseModel()
        {
            if (DrawingWindowList.Count > 0)
            {
                foreach (var p in DrawingWindowList)
                {
                    p.SetMouseModel();
                }
            }
        }

        /// <summary>
        /// 清除标记
        /// </summary>
        public void ClearLines()
        {
            if (DrawingWindowList.Count > 0)
            {
                foreach (var p in DrawingWindowList)
                {
                    p.ClearLines();
                }
            }
        }

        /// <summary>
        /// 修改笔颜色
        /// </summary>
        public void UpdatePenColor()
        {
            if (DrawingWindowList.Count > 0)
            {
                foreach (var p in DrawingWindowList)
                {
                    p.UpdateColor();
                }
            }
        }
        #endregion 标记笔操作

        #region 背景虚化
        /// <summary>
        /// 打开背景虚化
        /// </summary>
        public void OpenFrmBlurWindow()
        {
            // The old blur set is closed before capturing, so it does not appear in the new
            // screenshot.
            if (FrmBlurWindowList.Count > 0)
            {
                CloseFrmBlurWindow();
            }
            if (sysScreens.Count > 0)
            {
                // Captured only when at least one display is known. Unlike the other features, no
                // report is sent for blur.
                Bitmap bitmap = CaptureScreen();
                if (bitmap == null)
                {
                    // A failed capture opens no blur window.
                    return;
                }
                foreach (var winScreenInfo in sysScreens)//多屏显示
                {
                    // Every blur window receives the same bitmap instance.
                    FrmBlurWindow frmHighLight = new FrmBlurWindow(winScreenInfo, bitmap);
                    frmHighLight.Show();
                    FrmBlurWindowList.Add(frmHighLight);
                }
                // As with zoom, maximizing waits until every blur window has been shown.
                foreach (var item in FrmBlurWindowList)
                {
                    //设置窗口位置
                    item.SetWindowMaximized();
                }
            }
        }
        /// <summary>
        /// 隐藏其他十字线
        /// </summary>
        /// <param name="dwId"></param>
        public void HideOtherBlurById(int dwId)
        {
            // Hides the blur indicator on every window except the one on display dwId.
            foreach (FrmBlurWindow p in FrmBlurWindowList)
            {
                if (p._DisplayInfo.dwId != dwId)
                {
                    //隐藏控件
                    p.HideBlurEllipses();
                }
            }
        }
        /// <summary>
        /// 移动位置
        /// </summary>
        public void MoveFrmBlurWindow()
        {
            // The loop body is empty, so this call has no effect on the blur windows.
            if (FrmBlurWindowList.Count > 0)
            {
                foreach (var p in FrmBlurWindowList)
                {
                }
            }
        }
        /// <summary>
        /// 缩小
        /// </summary>
        public void BlurWindowMinus()
        {
            // Blur resizing reuses the windows' zoom methods. ShotWindowMinus and ShotWindowPlus
            // route here in blur mode.
            if (FrmBlurWindowList.Count > 0)
            {
                foreach (var p in FrmBlurWindowList)
                {
                    p.ZoomWindowMinus();
                }
            }
        }
        /// <summary>
        /// 放大
        /// </summary>
        public void BlurWindowPlus()
        {
            if (FrmBlurWindowList.Count > 0)
            {
                foreach (var p in FrmBlurWindowList)
                {
                    p.ZoomWindowPlus();
                }
            }
        }
        /// <summary>
        /// 关闭背景虚化
        /// </summary>
        public void CloseFrmBlurWindow()
        {
            // Hides and then closes each blur window, and clears the list so OpenFrmBlurWindow
            // starts clean.
            if (FrmBlurWindowList.Count > 0)
            {
                foreach (FrmBlurWindow p in FrmBlurWindowList)
                {
                    p.Hide();
                    p.Close();
                }
                FrmBlurWindowList.Clear();
            }
        }
        #endregion
    }
}
