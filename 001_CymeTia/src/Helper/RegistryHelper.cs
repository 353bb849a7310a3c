/*
 * Keeps the application's settings as string values under one key in the current user's registry
 * hive. The static constructor runs on first use of the class. It creates and fills the key with
 * defaults when the key is missing, and wipes and refills it when any checked value is absent or
 * empty. AddValue and GetValue then reopen the key on every call, writing through a writable
 * handle and reading through a read-only one, and close it again, so no handle stays open between
 * calls. Defaults depend on the device model and the current language as read at that first use.
 */
using CymeTia.Common;
using CymeTia.ViewModel;
using APSla = CymeTia.Common.APSla;
using System;

namespace CymeTia.Helper
{
    public class RegistryHelper
    {
        /// <summary>
        /// Subkey path below HKEY_CURRENT_USER, shared by every method here.
        /// </summary>
        static string regItem = @"Software\ElriRia";
        /// <summary>
        /// Opened read-only when the type is initialised, before the static constructor body runs;
        /// null means the key does not exist yet. After the constructor this handle is closed but
        /// still non-null, and that is what the null checks in AddValue and GetValue see.
        /// </summary>
        static Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regItem);

        static RegistryHelper()
        {
            // First run: there is nothing to validate, so defaults are written and the handle that
            // InitializeKeys leaves open is closed.
            if (regKey == null)
            {
                InitializeKeys();
                regKey.Close();
                return;
            }
          
            // Every value is cast to string, so a value stored with a non-string registry type
            // throws InvalidCastException here, inside the type initialiser.
            var bDlIsChecked = (string)regKey.GetValue("bDlIsChecked");
            var bMagnifierIsChecked = (string)regKey.GetValue("bMagnifierIsChecked");
            var bSpotlightIsChecked = (string)regKey.GetValue("bSpotlightIsChecked");
            var bPenIsChecked = (string)regKey.GetValue("bPenIsChecked");

            var IsAntilost = (string)regKey.GetValue("IsAntilost");
            var IsAutoRun = (string)regKey.GetValue("IsAutoRun");

            var DlColor = (string)regKey.GetValue("DlColor");
            var lSize = (string)regKey.GetValue("lSize");
            var DlMouseSpeed = (string)regKey.GetValue("DlMouseSpeed");
            var DlOpacity = (string)regKey.GetValue("DlOpacity");
            var bDlMouseCtrl = (string)regKey.GetValue("bDlMouseCtrl");
            var bDlKeepState = (string)regKey.GetValue("bDlKeepState");

            var MagnifierMouseSpeed = (string)regKey.GetValue("MagnifierMouseSpeed");
            var pSize = (string)regKey.GetValue("pSize");
            var MagnifierZoomSize = (string)regKey.GetValue("MagnifierZoomSize");
            var bMagnifierMouseCtrl = (string)regKey.GetValue("bMagnifierMouseCtrl");
            var bMagnifierKeepState = (string)regKey.GetValue("bMagnifierKeepState");
           

            var SpotlightMouseSpeed = (string)regKey.GetValue("SpotlightMouseSpeed");
            var sSize = (string)regKey.GetValue("sSize");
            var SpotlightOpacity = (string)regKey.GetValue("SpotlightOpacity");
            var sCursor = (string)regKey.GetValue("sCursor");
            var bSpotlightMouseCtrl = (string)regKey.GetValue("bSpotlightMouseCtrl");
            var bSpotlightKeepState = (string)regKey.GetValue("bSpotlightKeepState");
           

            var PenColor = (string)regKey.GetValue("PenColor");
            var PenMouseSpeed = (string)regKey.GetValue("PenMouseSpeed");
            var PenWidth = (string)regKey.GetValue("PenWidth");
            var bPenMouseCtrl = (string)regKey.GetValue("bPenMouseCtrl");
            var bPenKeepState = (string)regKey.GetValue("bPenKeepState");
          
            // 项目里没用
            var IsReminder = (string)regKey.GetValue("IsReminder");
            // 项目里没用
            var nReminderTime = (string)regKey.GetValue("nReminderTime");
            // 项目里没用
            var IsScreenAlway = (string)regKey.GetValue("IsScreenAlway");

            var IsCustomKey = (string)regKey.GetValue("IsCustomKey");
            var IsPhysicalLaser = (string)regKey.GetValue("IsPhysicalLaser");
            var DownKeyCustom = (string)regKey.GetValue("DownKeyCustom");      
            var UpKeyCustom = (string)regKey.GetValue("UpKeyCustom");
            var bOneKeyShare = (string)regKey.GetValue("bOneKeyShare");

            var switchMode = (string)regKey.GetValue("switchMode");
            var bEnableUpload = (string)regKey.GetValue("bEnableUpload");
            var switchModeA16 = (string)regKey.GetValue("switchModeA16");
            var IsCloudShare = (string)regKey.GetValue("IsCloudShare");
            var IsAutoUpdate = (string)regKey.GetValue("IsAutoUpdate");
            var bgVirtual = (string)regKey.GetValue("bgVirtual");
            var LogoFilePath = (string)regKey.GetValue("LogoFilePath");
            var IsPPTLogo = (string)regKey.GetValue("IsPPTLogo");

            var switchModelA9 = (string)regKey.GetValue("switchModelA9");
            var switchModelA12M = (string)regKey.GetValue("switchModelA12M");
            var switchModelA9M = (string)regKey.GetValue("switchModelA9M");
            var switchModelA20C = (string)regKey.GetValue("switchModelA20C");
            var bMagnifierShape = (string)regKey.GetValue("bMagnifierShape");
            var bSpotlightShape = (string)regKey.GetValue("bSpotlightShape");

            var switchModelA32 = (string)regKey.GetValue("switchModelA32");
           

            var DlColorIndex = (string)regKey.GetValue("DlColorIndex");
            var PenColorIndex = (string)regKey.GetValue("PenColorIndex");


            var bKeepState = (string)regKey.GetValue("bKeepState");
            var bMouseCtrl = (string)regKey.GetValue("bMouseCtrl");

            var bZoomX2 = (string)regKey.GetValue("bZoomX2");
            var bZoomX3 = (string)regKey.GetValue("bZoomX3");
            var bZoomX4 = (string)regKey.GetValue("bZoomX4");

            var blackWidth = (string)regKey.GetValue("BlackWidth");
            var blackHeight = (string)regKey.GetValue("BlackHeight");

            // Any missing or empty entry in this list resets the whole key to defaults, which also
            // discards user changes to every other entry. LogoFilePath only has to exist, because
            // its default is an empty string. Values read above but not listed here, such as the
            // spotlight and pen settings, IsCustomKey or the reminder entries, never trigger a
            // reset.
            if (string.IsNullOrEmpty(bDlIsChecked)
                || string.IsNullOrEmpty(bMagnifierIsChecked)
                || string.IsNullOrEmpty(bSpotlightIsChecked)
                || string.IsNullOrEmpty(bPenIsChecked)

                || string.IsNullOrEmpty(IsAntilost)
                || string.IsNullOrEmpty(IsAutoRun)

                || string.IsNullOrEmpty(DlColor)
                || string.IsNullOrEmpty(lSize)
                || string.IsNullOrEmpty(DlMouseSpeed)
                || string.IsNullOrEmpty(DlOpacity)
                || string.IsNullOrEmpty(bDlMouseCtrl)
                || string.IsNullOrEmpty(bDlKeepState)
             
                || string.IsNullOrEmpty(pSize)
                || string.IsNullOrEmpty(MagnifierZoomSize)

                || string.IsNullOrEmpty(MagnifierMouseSpeed)
               

                || string.IsNullOrEmpty(IsPhysicalLaser)
                || string.IsNullOrEmpty(DownKeyCustom)
                || string.IsNullOrEmpty(UpKeyCustom)
                || string.IsNullOrEmpty(bOneKeyShare)

                || string.IsNullOrEmpty(switchMode)
                || string.IsNullOrEmpty(bEnableUpload)
                || string.IsNullOrEmpty(switchModeA16)
                || string.IsNullOrEmpty(IsCloudShare)
                || string.IsNullOrEmpty(IsAutoUpdate)
                || string.IsNullOrEmpty(bgVirtual)
                || LogoFilePath == null
                || string.IsNullOrEmpty(IsPPTLogo)

                || string.IsNullOrEmpty(switchModelA9)
                || string.IsNullOrEmpty(switchModelA12M)
                || string.IsNullOrEmpty(switchModelA9M)
                || string.IsNullOrEmpty(switchModelA20C)
                 || string.IsNullOrEmpty(bMagnifierShape)
                || string.IsNullOrEmpty(bSpotlightShape)

                || string.IsNullOrEmpty(switchModelA32)
               

                || string.IsNullOrEmpty(DlColorIndex)
                || string.IsNullOrEmpty(PenColorIndex)
                
                || string.IsNullOrEmpty(bKeepState)
                || string.IsNullOrEmpty(bMouseCtrl)
                || string.IsNullOrEmpty(bZoomX2)
                || string.IsNullOrEmpty(bZoomX3)
                || string.IsNullOrEmpty(bZoomX4)

                || string.IsNullOrEmpty(blackWidth)
                || string.IsNullOrEmpty(blackHeight)
                )
            {
                // Deleting the tree before refilling removes every name, including any that
                // InitializeKeys does not write. InitializeKeys closes the old read-only handle
                // and leaves a new one open, which is closed just below.
                Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(regItem);
                InitializeKeys();
            }
            regKey.Close();
        }

        public static void AddValue(string key, string value)
        {
            // Nothing is written while the static handle is null.
            if (regKey is null) return;
            regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regItem);
            regKey?.Close();
            // CreateSubKey opens the key writable and creates it if it was deleted since start-up.
            // Each call stores one name as a string value and closes the handle at once, so a
            // later GetValue sees the new value.
            regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regItem);
            regKey.SetValue(key, value);
            regKey.Close();
        }

        /// <summary>
        /// Returns the stored string for key, or defaultValue when that name is absent, and returns
        /// null only when the static handle is null. Any failure is caught and turned into an empty
        /// string instead of defaultValue. One example is the key having been removed, so
        /// OpenSubKey returns null; another is a non-string value failing the cast.
        /// </summary>
        public static string GetValue(string key, string defaultValue = "")
        {
            try
            {
                string result = null;
                if (!(regKey is null))
                {
                    regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regItem);
                    result = (string)regKey.GetValue(key, defaultValue);
                    regKey.Close();
                }
                return result;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Writes the default for every setting as a string, replacing any value of the same name.
        /// It leaves regKey as an open read-only handle, which the static constructor closes after
        /// each call.
        /// </summary>
        private static void InitializeKeys()
        {
            // Releases the current handle, if any, before replacing it with a writable one from
            // CreateSubKey.
            regKey?.Close();
            regKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(regItem);

            // Which of the four tools start enabled depends on the device model. A9, A9M and A9Pro
            // enable bDlIsChecked and bPenIsChecked, A32_2 enables bMagnifierIsChecked and
            // bPenIsChecked, and every other model enables all four.
            if (APSla.CoolMainContent.DeviceModel == eDevicemodel.A9 || APSla.CoolMainContent.DeviceModel == eDevicemodel.A9M ||
                APSla.CoolMainContent.DeviceModel == eDevicemodel.A9Pro
                )
            {
                regKey.SetValue("bDlIsChecked", "True");
                regKey.SetValue("bMagnifierIsChecked", "False");
                regKey.SetValue("bSpotlightIsChecked", "False");
                regKey.SetValue("bPenIsChecked", "True");
            }
            else if (APSla.CoolMainContent.DeviceModel == eDevicemodel.A32_2)
            {
                regKey.SetValue("bDlIsChecked", "False");
                regKey.SetValue("bMagnifierIsChecked", "True");
                regKey.SetValue("bSpotlightIsChecked", "False");
                regKey.SetValue("bPenIsChecked", "True");
            }
            else
            {
                regKey.SetValue("bDlIsChecked", "True");
                regKey.SetValue("bMagnifierIsChecked", "True");
                regKey.SetValue("bSpotlightIsChecked", "True");
                regKey.SetValue("bPenIsChecked", "True");
            }


            regKey.SetValue("IsAntilost", "False");
            regKey.SetValue("IsAutoRun", "True");

            regKey.SetValue("bOneKeyShare", "False");

            regKey.SetValue("DlColor", "#FFFF0000");
            regKey.SetValue("lSize", "40");
            regKey.SetValue("DlMouseSpeed", "50");
            regKey.SetValue("DlOpacity", "1");
            regKey.SetValue("bDlMouseCtrl", "False");
            regKey.SetValue("bDlKeepState", "True");

            regKey.SetValue("MagnifierMouseSpeed", "50");
            regKey.SetValue("pSize", "300");
            regKey.SetValue("MagnifierZoomSize", "2");
            regKey.SetValue("bMagnifierMouseCtrl", "False");
            regKey.SetValue("bMagnifierKeepState", "True");
            regKey.SetValue("bMagnifierShape", "False");

            regKey.SetValue("SpotlightMouseSpeed", "50");
            regKey.SetValue("sSize", "180");
            regKey.SetValue("SpotlightOpacity", "1");
            regKey.SetValue("sCursor", "False");
            regKey.SetValue("bSpotlightMouseCtrl", "False");
            regKey.SetValue("bSpotlightKeepState", "True");
            regKey.SetValue("bSpotlightShape", "False");

            regKey.SetValue("PenColor", "#FFFF0000");
            regKey.SetValue("PenMouseSpeed", "50");
            regKey.SetValue("PenWidth", "3");
            regKey.SetValue("bPenMouseCtrl", "False");
            regKey.SetValue("bPenKeepState", "True");

            regKey.SetValue("IsPhysicalLaser", "True");
            regKey.SetValue("IsReminder", "False");
            regKey.SetValue("nReminderTime", "10");
            regKey.SetValue("IsScreenAlway", "False");

            regKey.SetValue("IsCustomKey", "False");
            // Default mappings for the down and up keys, with three comma-separated entries each.
            regKey.SetValue("DownKeyCustom", "Default:,Default:,Default:");
            regKey.SetValue("UpKeyCustom","Default:,Default:,Default:");
            regKey.SetValue("switchMode", "Magnifier");
            regKey.SetValue("switchModeA16", "Digitallaser");
            regKey.SetValue("bEnableUpload", "True");

            regKey.SetValue("IsCloudShare", "False");
            regKey.SetValue("IsAutoUpdate", "True");
            regKey.SetValue("bgVirtual", "False");
            regKey.SetValue("LogoFilePath", "");
            regKey.SetValue("IsPPTLogo", "False");

            regKey.SetValue("switchModelA9", "Digitallaser");
            regKey.SetValue("switchModelA9M", "Digitallaser");
            regKey.SetValue("switchModelA12M", "Digitallaser");
            regKey.SetValue("switchModelA20C", "Pen");

            regKey.SetValue("switchModelA32", "Digitallaser");
            // bOperationTeach and Language are written here, but their absence does not trigger a
            // reset in the static constructor.
            regKey.SetValue("bOperationTeach", "False");

            regKey.SetValue("DlColorIndex", "0");
            regKey.SetValue("PenColorIndex", "0");

            regKey.SetValue("bKeepState", "True");
            regKey.SetValue("bMouseCtrl", "True");

            regKey.SetValue("bZoomX2", "True");
            regKey.SetValue("bZoomX3", "False");
            regKey.SetValue("bZoomX4", "False");

            regKey.SetValue("BlackWidth", "200");
            regKey.SetValue("BlackHeight", "90");

            // Taken from CommonViewModel.Current at the moment of initialisation, so that object
            // must exist by the first use of this class.
            regKey.SetValue("Language", CommonViewModel.Current.language);

            // Swapping the writable handle for a read-only one leaves regKey in the same mode the
            // field initialiser opened it in.
            regKey.Close();
            regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(regItem);
        }
    }
}
