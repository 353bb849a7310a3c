using CymeTia.Helper;
using CymeTia.ViewModel;
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace CymeTia.Common.APSla
{
    /// <summary>
    /// 程序共享状态：设备信息、登录信息和各项设置。
    /// 设置读自注册表（RegistryHelper），修改时写回。
    /// </summary>
    public static class CoolMainContent
    {
        #region 程序信息
        /// <summary>程序版本</summary>
        public static string Version = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>程序数据目录（用户的应用数据下）</summary>
        public static string ElririaMainPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ElriRia");

        /// <summary>会议记录目录</summary>
        public static string ElririaRecordPath = Path.Combine(ElririaMainPath, "Record");

        /// <summary>当前登录用户的会议记录目录（登录时设置）</summary>
        public static string ElririaLoginUserRecordPath = string.Empty;

        /// <summary>会议记录压缩包密码</summary>
        public static string zipPassword = "ElriRia@Record#2020";
        #endregion

        #region 设备与登录
        public static bool bUsbConnected = false;
        public static eDevicemodel DeviceModel = eDevicemodel.A9;
        /// <summary>设备最近一次上报的按键值</summary>
        public static int keyValue = 0;
        public static bool bFlyMouse = false;
        public static eScreenModel screenModel = eScreenModel.None;
        /// <summary>屏幕缩放比例</summary>
        public static double dResolutionZoomValue = 1;

        public static bool bLogin = false;
        public static string UserName = string.Empty;
        public static string NickName = string.Empty;
        public static LoginViewModel loginViewModel;
        #endregion

        #region 设置（注册表）
        public static bool bDlIsChecked { get { return GetBool("bDlIsChecked"); } set { SetValue("bDlIsChecked", value); } }
        public static bool bMagnifierIsChecked { get { return GetBool("bMagnifierIsChecked"); } set { SetValue("bMagnifierIsChecked", value); } }
        public static bool bSpotlightIsChecked { get { return GetBool("bSpotlightIsChecked"); } set { SetValue("bSpotlightIsChecked", value); } }

        /// <summary>激光颜色</summary>
        public static Brush DlColor { get { return new SolidColorBrush((Color)ColorConverter.ConvertFromString(RegistryHelper.GetValue("DlColor", "#FFFF0000"))); } }
        public static double DlOpacity { get { return GetDouble("DlOpacity", 1); } set { SetValue("DlOpacity", value); } }
        /// <summary>激光大小</summary>
        public static double lSize { get { return GetDouble("lSize", 40); } set { SetValue("lSize", value); } }

        /// <summary>标记笔颜色</summary>
        public static Color PenColor { get { return (Color)ColorConverter.ConvertFromString(RegistryHelper.GetValue("PenColor", "#FFFF0000")); } }
        /// <summary>标记笔粗细</summary>
        public static double PenWidth { get { return GetDouble("PenWidth", 3); } }
        /// <summary>双击功能键切换到设备的实体激光</summary>
        public static bool IsPhysicalLaser { get { return GetBool("IsPhysicalLaser"); } set { SetValue("IsPhysicalLaser", value); } }

        /// <summary>放大镜大小</summary>
        public static int pSize { get { return (int)GetDouble("pSize", 300); } set { SetValue("pSize", value); } }
        public static int MagnifierZoomSize { get { return (int)GetDouble("MagnifierZoomSize", 2); } set { SetValue("MagnifierZoomSize", value); } }
        /// <summary>放大镜形状：false 圆形</summary>
        public static bool bMagnifierShape { get { return GetBool("bMagnifierShape"); } set { SetValue("bMagnifierShape", value); } }

        /// <summary>聚光灯半径</summary>
        public static double sSize { get { return GetDouble("sSize", 180); } set { SetValue("sSize", value); } }
        public static double SpotlightOpacity { get { return GetDouble("SpotlightOpacity", 1); } set { SetValue("SpotlightOpacity", value); } }
        public static bool sCursor { get { return GetBool("sCursor"); } set { SetValue("sCursor", value); } }
        public static bool bSpotlightShape { get { return GetBool("bSpotlightShape"); } set { SetValue("bSpotlightShape", value); } }
        /// <summary>聚光灯背景虚化</summary>
        public static bool bgVirtual { get { return GetBool("bgVirtual"); } set { SetValue("bgVirtual", value); } }

        /// <summary>屏幕显示</summary>
        public static bool IsScreenAlway { get { return GetBool("IsScreenAlway"); } set { SetValue("IsScreenAlway", value); } }
        public static bool IsReminder { get { return GetBool("IsReminder"); } set { SetValue("IsReminder", value); } }
        /// <summary>提醒时间（分钟）</summary>
        public static int nReminderTime { get { return (int)GetDouble("nReminderTime", 10); } set { SetValue("nReminderTime", value); } }
        public static bool IsBlackCountDown { get { return GetBool("IsBlackCountDown"); } set { SetValue("IsBlackCountDown", value); } }
        /// <summary>黑屏倒计时（分钟）</summary>
        public static int nBlackCountDownTime { get { return (int)GetDouble("nBlackCountDownTime", 5); } set { SetValue("nBlackCountDownTime", value); } }

        /// <summary>自定义按键开关：关闭时上下键按默认翻页</summary>
        public static bool IsCustomKey { get { return GetBool("IsCustomKey"); } set { SetValue("IsCustomKey", value); } }

        public static bool IsPPTLogo { get { return GetBool("IsPPTLogo"); } set { SetValue("IsPPTLogo", value); } }
        public static string LogoFilePath { get { return RegistryHelper.GetValue("LogoFilePath") ?? string.Empty; } set { SetValue("LogoFilePath", value); } }

        public static eScreenModel switchModel { get { return GetModel("switchMode", eScreenModel.Magnifier); } set { SetValue("switchMode", value); } }
        public static eScreenModel switchModelA16 { get { return GetModel("switchModeA16", eScreenModel.Digitallaser); } set { SetValue("switchModeA16", value); } }
        public static eScreenModel switchModelA9 { get { return GetModel("switchModelA9", eScreenModel.Digitallaser); } set { SetValue("switchModelA9", value); } }

        public static bool IsAutoUpdate { get { return GetBool("IsAutoUpdate"); } set { SetValue("IsAutoUpdate", value); } }

        /// <summary>是否已完成操作教学</summary>
        public static bool bOperationTeach { get { return GetBool("bOperationTeach"); } set { SetValue("bOperationTeach", value); } }
        #endregion

        #region 注册表读写
        private static bool GetBool(string key)
        {
            bool.TryParse(RegistryHelper.GetValue(key), out bool b);
            return b;
        }

        private static double GetDouble(string key, double defaultValue)
        {
            return double.TryParse(RegistryHelper.GetValue(key), NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : defaultValue;
        }

        private static eScreenModel GetModel(string key, eScreenModel defaultValue)
        {
            return Enum.TryParse(RegistryHelper.GetValue(key), out eScreenModel m) ? m : defaultValue;
        }

        /// <summary>
        /// 设置改变时通知界面（WPF 绑定静态属性用）
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        private static void SetValue(string key, object value, [CallerMemberName] string propertyName = null)
        {
            RegistryHelper.AddValue(key, Convert.ToString(value, CultureInfo.InvariantCulture));
            StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
