/*
 * Shows a help popup that hides itself when it loses focus. Clicking its image opens a device
 * manual chosen from `CoolMainContent.DeviceModel` and the stored `Language` registry value. Only
 * some models take the language into account.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Input;
using CymeTia.Common.APSla;
using CymeTia.Common;
using CymeTia.Helper;

namespace CymeTia.View
{
    public partial class HelpWindow : Window
    {
        public HelpWindow()
        {
            // `Activate` makes the window the active one, so a later loss of focus raises
            // `Deactivated` and hides it.
            InitializeComponent();
            this.Activate();
        }
        private void WindowHelp_Loaded(object sender, RoutedEventArgs e)
        {
        }
  
        private void WindowHelp_Deactivated(object sender, EventArgs e)
        {
            // Hiding keeps the same window instance, so it can be shown again without being
            // rebuilt.
            this.Visibility = Visibility.Hidden;
        }

        private void WindowHelp_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void Image_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The language is read again on every click, so a changed setting applies at once. A
            // missing value gives the empty default, which takes the non-Chinese branch.
            string language = RegistryHelper.GetValue("Language", "");
            // Only `A8_Pluse` and `A9M` choose by language. For example, `A9M` with "zh_tw" opens
            // the Chinese A9_M manual, and `A9M` with "" opens the English one.
            if (CoolMainContent.DeviceModel == eDevicemodel.A8_Pluse)
            {
                if (language == "zh_cn" || language == "zh_tw")
                {
                    System.Diagnostics.Process.Start("http://manuals.example/file/Manual_cn.pdf");
                }
                else
                {
                    System.Diagnostics.Process.Start("http://manuals.example/file/A8N_Manual_en.pdf");
                }
            }
            else if (CoolMainContent.DeviceModel == eDevicemodel.A9)
            {
                System.Diagnostics.Process.Start("http://manuals.example/file/A9_Manual_cn.pdf");
            }
            else if (CoolMainContent.DeviceModel == eDevicemodel.A9M)
            {
                if (language == "zh_cn" || language == "zh_tw")
                {
                    System.Diagnostics.Process.Start("http://manuals.example/file/A9_M_Manual_cn.pdf");
                }
                else
                {
                    System.Diagnostics.Process.Start("http://manuals.example/file/A9_M_Manual_en.pdf");
                }
            }
            else if (CoolMainContent.DeviceModel == eDevicemodel.A10)
            {
                System.Diagnostics.Process.Start("http://manuals.example/file/A10_Manual_cn.html");
            }
            else if (CoolMainContent.DeviceModel == eDevicemodel.A20)
            {
                System.Diagnostics.Process.Start("http://manuals.example/file/A20_Manual_cn.html");
            }
            else if (CoolMainContent.DeviceModel == eDevicemodel.A30)
            {
                System.Diagnostics.Process.Start("http://manuals.example/file/A30_Manual_cn.html");
            }
            else if (CoolMainContent.DeviceModel == eDevicemodel.A9S)
            {
                System.Diagnostics.Process.Start("http://manuals.example/file/A9S_Manual_cn.pdf");
            }
            else
            {
                // Any model not matched above opens this A8 manual.
                System.Diagnostics.Process.Start("http://manuals.example/file/A8_Manual_cn.pdf");
            }
        }

    }
}
