/*
 * Code-behind for the borderless A9S settings window. It lets the user drag and hide the window
 * and opens the custom key editors. It also turns check boxes, buttons and text boxes into values
 * in the shared static CoolMainContent settings. The two key buttons share a pair of
 * CustomKeyWindow fields and swap which editor direction they open depending on
 * CoolMainContent.DeviceModel. The two numeric text boxes clean their own text on every change,
 * keeping up to three digits and clamping to 1–99 or 1–999, while reminder changes recompute
 * iTimingStepDown and restart mouseTimer when it exists.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CymeTia.Common;
using CoolMainContent = CymeTia.Common.APSla.CoolMainContent;

namespace CymeTia.View
{
    /// <summary>
    /// MainWindowA9S.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowA9S : Window
    {
        /// <summary>
        /// Only one editor, up or down, is kept open at a time. Each key button saves and closes
        /// any open editor, the other one or its own, before it opens its own.
        /// </summary>
        CustomKeyWindow customKeyWin_Up = null;
        CustomKeyWindow customKeyWin_Down = null;

        public MainWindowA9S()
        {
            InitializeComponent();
            // Named XAML elements such as tb_title exist only after InitializeComponent has run,
            // so the title is set after it.
            tb_title.Text = "A9S";
        }

        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
        }

        /// <summary>
        /// 拖动界面
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Lets the borderless content area move the window while the left button is held.
            // DragMove throws unless the left button is down, hence the check.
            if (e.ChangedButton == MouseButton.Left)
            {
                DragMove();
            }
        }

        /// <summary>
        /// 关闭当前窗口
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            // Hide keeps this window instance alive; a WPF Window that has been closed cannot be
            // shown again, so hiding lets the same instance be shown later.
            Hide();
        }

        /// <summary>
        /// 上一页自定义按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnKeyUp_Click(object sender, RoutedEventArgs e)
        {
            // On A9 and A9Pro this up button opens the Down editor, and btnKeyDown opens the Up
            // one, so the directions are swapped for these models; other models open the matching
            // direction.
            if (CoolMainContent.DeviceModel == eDevicemodel.A9 || CoolMainContent.DeviceModel == eDevicemodel.A9Pro)
            {
                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == System.Windows.Visibility.Visible)
                {
                    // Saving before Close keeps the edits made in the open editor; the closed
                    // window is then dropped from its field.
                    customKeyWin_Up.SaveCustomKey();
                    customKeyWin_Up.Close();
                    customKeyWin_Up = null;
                }
                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == System.Windows.Visibility.Visible)
                {
                    // The editor about to be replaced is saved and closed but not set to null,
                    // because the lines below assign a new window to this same field.
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                }
                // A new editor is built on every click rather than showing the old one again;
                // setting Owner keeps it tied to and above this window.
                customKeyWin_Down = new CustomKeyWindow(eCustomKeyType.Down);
                customKeyWin_Down.Owner = this;
                customKeyWin_Down.Show();
            }
            else
            {
                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == System.Windows.Visibility.Visible)
                {
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                    customKeyWin_Down = null;
                }
                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == System.Windows.Visibility.Visible)
                {
                    customKeyWin_Up.SaveCustomKey();
                    customKeyWin_Up.Close();
                }
                customKeyWin_Up = new CustomKeyWindow(eCustomKeyType.Up);
                customKeyWin_Up.Owner = this;
                customKeyWin_Up.Show();
            }
        }

        /// <summary>
        /// 下一页自定义按键
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnKeyDown_Click(object sender, RoutedEventArgs e)
        {
            // Mirror of btnKeyUp_Click with the directions reversed: A9 and A9Pro open the Up
            // editor here, other models the Down editor.
            if (CoolMainContent.DeviceModel == eDevicemodel.A9 || CoolMainContent.DeviceModel == eDevicemodel.A9Pro)
            {
                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == System.Windows.Visibility.Visible)
                {
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                    customKeyWin_Down = null;
                }
                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == System.Windows.Visibility.Visible)
                {
                    customKeyWin_Up.SaveCustomKey();
                    customKeyWin_Up.Close();
                }
                customKeyWin_Up = new CustomKeyWindow(eCustomKeyType.Up);
                customKeyWin_Up.Owner = this;
                customKeyWin_Up.Show();
            }
            else
            {
                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == System.Windows.Visibility.Visible)
                {
                    customKeyWin_Up.SaveCustomKey();
                    customKeyWin_Up.Close();
                    customKeyWin_Up = null;
                }
                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == System.Windows.Visibility.Visible)
                {
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                }
                customKeyWin_Down = new CustomKeyWindow(eCustomKeyType.Down);
                customKeyWin_Down.Owner = this;
                customKeyWin_Down.Show();
            }
        }

        private void cb_customKey_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked are raised separately by WPF, so each handler writes its own
            // state to CoolMainContent.IsCustomKey.
            CoolMainContent.IsCustomKey = true;
        }

        private void cb_customKey_Unchecked(object sender, RoutedEventArgs e)
        {
            CoolMainContent.IsCustomKey = false;
        }

        private void timerReminder_Checked(object sender, RoutedEventArgs e)
        {
        }

        private void timerReminder_Unchecked(object sender, RoutedEventArgs e)
        {
        }

        DispatcherTimer mouseTimer;
        int iTimingStepDown = 0;
        private void TextBoxTimeDelay_TextChanged(object sender, TextChangedEventArgs e)
        {
            // An empty box is left alone so the user can clear it while typing; no value is
            // recomputed then.
            if (string.IsNullOrEmpty(TextBoxTimeDelay.Text))
                return;

            // Only the last character is dropped, which undoes a fourth digit: typing 4 after
            // "123" gives back "123". Assigning Text raises TextChanged again, so the handler also
            // runs on the shortened text.
            if (TextBoxTimeDelay.Text.Length > 3)
            {
                TextBoxTimeDelay.Text = TextBoxTimeDelay.Text.Remove(TextBoxTimeDelay.Text.Length - 1, 1);
                TextBoxTimeDelay.SelectionStart = TextBoxTimeDelay.Text.Length;
            }
            // Only the first non-digit is removed before the break; the re-raised TextChanged
            // handles any others, so "1a2" becomes "12".
            foreach (char ch in TextBoxTimeDelay.Text)
            {
                if (!(char.IsDigit(ch)))
                {
                    TextBoxTimeDelay.Text = TextBoxTimeDelay.Text.Remove(TextBoxTimeDelay.Text.IndexOf(ch), 1);
                    TextBoxTimeDelay.SelectionStart = TextBoxTimeDelay.Text.Length;
                    break;
                }
            }
            int rtn;
            // Text that still fails to convert counts as 0, which the next check lifts to 1.
            try
            {
                rtn = Convert.ToInt32(TextBoxTimeDelay.Text);
            }
            catch
            {
                rtn = 0;
            }
            // Out-of-range values are written back into the box and focus is returned to it: "0"
            // becomes "1" and "150" becomes "99".
            if (rtn < 1)
            {
                rtn = 1;
                TextBoxTimeDelay.Text = "1";
                TextBoxTimeDelay.Focus();
            }
            if (rtn > 99)
            {
                rtn = 99;
                TextBoxTimeDelay.Text = "99";
                TextBoxTimeDelay.Focus();
            }
            // The entered value is multiplied by 60, so 12 gives 720.
            iTimingStepDown = rtn * 60;
            //自定义提醒时间
            if (mouseTimer != null)
            {
                // Stop followed by Start restarts an existing DispatcherTimer's interval from
                // zero; when mouseTimer is null nothing is restarted.
                mouseTimer.Stop();
                mouseTimer.Start();
            }
        }

        private void ButtonTimeUp_Click(object sender, RoutedEventArgs e)
        {
            // The guard checks the text box, not the stored value: when the box is empty the click
            // does nothing.
            if (string.IsNullOrEmpty(TextBoxTimeDelay.Text))
                return;

            // The stored nReminderTime is stepped and capped at 99 (99 stays 99, giving 5940); the
            // text box itself is not written here.
            CoolMainContent.nReminderTime = CoolMainContent.nReminderTime + 1;
            if (CoolMainContent.nReminderTime > 99)
            {
                CoolMainContent.nReminderTime = 99;
            }
            iTimingStepDown = CoolMainContent.nReminderTime * 60;
            //自定义提醒时间
            if (mouseTimer != null)
            {
                mouseTimer.Stop();
                mouseTimer.Start();
            }
        }

        private void ButtonTimeDown_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxTimeDelay.Text))
                return;

            // Lower bound is 1, so 1 stays 1 and the countdown becomes 60.
            CoolMainContent.nReminderTime = CoolMainContent.nReminderTime - 1;
            if (CoolMainContent.nReminderTime < 1)
            {
                CoolMainContent.nReminderTime = 1;
            }
            iTimingStepDown = CoolMainContent.nReminderTime * 60;
            //自定义提醒时间
            if (mouseTimer != null)
            {
                mouseTimer.Stop();
                mouseTimer.Start();
            }
        }

        private void cb_ScreenAlay_Checked(object sender, RoutedEventArgs e)
        {
            // Both check states store the flag and then call SendStateData(false) on the
            // application's main window; the cast throws if that window is not a MainWindow.
            CoolMainContent.IsScreenAlway = true;
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.SendStateData(false);
        }

        private void cb_ScreenAlay_Unchecked(object sender, RoutedEventArgs e)
        {
            CoolMainContent.IsScreenAlway = false;
            MainWindow mainWindow = (MainWindow)Application.Current.MainWindow;
            mainWindow.SendStateData(false);
        }


        /// <summary>
        /// 公司官网
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Btn_CompanyWeb_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Process.Start hands the address to the system's default handler.
            System.Diagnostics.Process.Start("http://www.laser-vendor.example");
        }

        private void ButtonBlackTimeUp_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxBlackTimeDelay.Text))
                return;


            // Steps nBlackCountDownTime within 1 to 999; unlike the reminder buttons, these touch
            // neither iTimingStepDown nor mouseTimer.
            CoolMainContent.nBlackCountDownTime = CoolMainContent.nBlackCountDownTime + 1;
            if (CoolMainContent.nBlackCountDownTime > 999)
            {
                CoolMainContent.nBlackCountDownTime = 999;
            }
        }

        private void ButtonBlackTimeDown_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxBlackTimeDelay.Text))
                return;

            // Lower bound is 1, so 1 stays 1.
            CoolMainContent.nBlackCountDownTime = CoolMainContent.nBlackCountDownTime - 1;
            if (CoolMainContent.nBlackCountDownTime < 1)
            {
                CoolMainContent.nBlackCountDownTime = 1;
            }
        }

        private void TextBoxBlackTimeDelay_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Same cleaning steps as TextBoxTimeDelay_TextChanged, with the upper bound raised to
            // 999.
            if (string.IsNullOrEmpty(TextBoxBlackTimeDelay.Text))
                return;

            // Trimming the last character keeps at most three digits, so "9999" is cut back to
            // "999".
            if (TextBoxBlackTimeDelay.Text.Length > 3)
            {
                TextBoxBlackTimeDelay.Text = TextBoxBlackTimeDelay.Text.Remove(TextBoxBlackTimeDelay.Text.Length - 1, 1);
                TextBoxBlackTimeDelay.SelectionStart = TextBoxBlackTimeDelay.Text.Length;
            }
            foreach (char ch in TextBoxBlackTimeDelay.Text)
            {
                if (!(char.IsDigit(ch)))
                {
                    TextBoxBlackTimeDelay.Text = TextBoxBlackTimeDelay.Text.Remove(TextBoxBlackTimeDelay.Text.IndexOf(ch), 1);
                    TextBoxBlackTimeDelay.SelectionStart = TextBoxBlackTimeDelay.Text.Length;
                    break;
                }
            }
            int rtn;
            try
            {
                rtn = Convert.ToInt32(TextBoxBlackTimeDelay.Text);
            }
            catch
            {
                rtn = 0;
            }
            // "0" or "000" converts to 0 and is rewritten as "1".
            if (rtn < 1)
            {
                rtn = 1;
                TextBoxBlackTimeDelay.Text = "1";
                TextBoxBlackTimeDelay.Focus();
            }
            if (rtn > 999)
            {
                rtn = 999;
                TextBoxBlackTimeDelay.Text = "999";
                TextBoxBlackTimeDelay.Focus();
            }
        }

    }
}
