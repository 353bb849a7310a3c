/*
 * Settings window for one device model. Its title is set in the constructor, the user drags it
 * with the left button, and its close button hides it instead of closing it. Two buttons each open
 * a CustomKeyWindow for the up or down key. On A9 and A9Pro the buttons are swapped, and any
 * visible editor is saved and closed first, so only the new editor remains visible. Check boxes
 * write the custom-key and always-on-screen flags into CoolMainContent. The black-screen countdown
 * has step buttons for CoolMainContent.nBlackCountDownTime and a text box kept to at most three
 * digits between 1 and 999.
 */
using CymeTia.Common;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Resources;
using CymeTia.Common.APSla;
using System.Diagnostics;


namespace CymeTia.View
{
    /// <summary>
    /// MainWindowA32S.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindowA32S : Window
    {
        /// <summary>
        /// Editor windows for the two custom keys. Their Owner is set to this window, so they stay
        /// above it.
        /// </summary>
        private CustomKeyWindow customKeyWin_Up;
        private CustomKeyWindow customKeyWin_Down;

        public MainWindowA32S()
        {          
            InitializeComponent();
            tb_title.Text = "A32SE 大功率版";
        }

       
        private void Grid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {

        }

        /// <summary>
        /// Any left press that reaches the window starts a drag. DragMove returns when the button
        /// is released.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left)
            {
                this.DragMove();
            }
        }

        /// <summary>
        /// Hides the window rather than closing it, so this instance and its check-box states stay
        /// available for the next Show.
        /// </summary>
        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

       

        private void btnKeyUp_Click(object sender, RoutedEventArgs e)
        {
            // For A9 and A9Pro the buttons are swapped, so this one opens the Down editor. Before
            // that, any visible editor, the other one or the same one, saves its keys and is
            // closed so its edits are kept.
            if(CoolMainContent.DeviceModel == eDevicemodel.A9||CoolMainContent.DeviceModel == eDevicemodel.A9Pro)
            {
                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == Visibility.Visible)
                {
                    customKeyWin_Up.SaveCustomKey();
                    customKeyWin_Up.Close();
                    customKeyWin_Up = null;
                }

                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == Visibility.Visible)
                {
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                }
                customKeyWin_Down = new CustomKeyWindow(eCustomKeyType.Down);
                customKeyWin_Down.Owner = this;
                customKeyWin_Down.Show();
            }
            else
            {//A20
                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == Visibility.Visible)
                {
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                    customKeyWin_Down = null;
                }

                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == Visibility.Visible)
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
        /// Mirrors btnKeyUp_Click: on A9 and A9Pro this button opens the Up editor, and on other
        /// models the Down editor, after any visible editor has saved its keys and closed.
        /// </summary>
        private void btnKeyDown_Click(object sender, RoutedEventArgs e)
        {
            if (CoolMainContent.DeviceModel == eDevicemodel.A9||CoolMainContent.DeviceModel == eDevicemodel.A9Pro)
            {
                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == Visibility.Visible)
                {
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                    customKeyWin_Down = null;
                }
                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == Visibility.Visible)
                {
                    customKeyWin_Up.SaveCustomKey();
                    customKeyWin_Up.Close();
                }
                customKeyWin_Up = new CustomKeyWindow(eCustomKeyType.Up);
                customKeyWin_Up.Owner = this;
                customKeyWin_Up.Show();
            }
            else
            {//A20
                if (customKeyWin_Up != null && customKeyWin_Up.Visibility == Visibility.Visible)
                {
                    customKeyWin_Up.SaveCustomKey();
                    customKeyWin_Up.Close();
                    customKeyWin_Up = null;
                }

                if (customKeyWin_Down != null && customKeyWin_Down.Visibility == Visibility.Visible)
                {
                    customKeyWin_Down.SaveCustomKey();
                    customKeyWin_Down.Close();
                }
                customKeyWin_Down = new CustomKeyWindow(eCustomKeyType.Down);
                customKeyWin_Down.Owner = this;
                customKeyWin_Down.Show();
            }

        }

        /// <summary>
        /// Only the shared flag changes here; unlike the screen check box, nothing is sent to the
        /// main window.
        /// </summary>
        private void cb_customKey_Checked(object sender, RoutedEventArgs e)
        {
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

        private void cb_ScreenAlay_Checked(object sender, RoutedEventArgs e)
        {
            // Checked and Unchecked make the same call with false; the state goes as IsScreenAlway.
            CoolMainContent.IsScreenAlway = true;
            MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
            mainWin.SendStateData(false);
        }

        private void cb_ScreenAlay_Unchecked(object sender, RoutedEventArgs e)
        {
            CoolMainContent.IsScreenAlway = false;
            MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
            mainWin.SendStateData(false);
        }

        private void Btn_CompanyWeb_Click(object sender, RoutedEventArgs e)
        {
            Process webProcess = Process.Start("http://www.laser-vendor.example");
        }

        /// <summary>
        /// Does nothing while the box is empty. Otherwise it adds one to the shared countdown and
        /// caps it at 999, so 999 stays 999.
        /// </summary>
        private void ButtonBlackTimeUp_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxBlackTimeDelay.Text))
            {
                return;
            }
            CoolMainContent.nBlackCountDownTime++;
            if (CoolMainContent.nBlackCountDownTime > 999)
            {
                CoolMainContent.nBlackCountDownTime = 999;
            }
        }

        /// <summary>
        /// Floor is 1: a value of 1 drops to 0 and is set back to 1.
        /// </summary>
        private void ButtonBlackTimeDown_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxBlackTimeDelay.Text))
            {
                return;
            }
            CoolMainContent.nBlackCountDownTime--;
            if (CoolMainContent.nBlackCountDownTime < 1)
            {
                CoolMainContent.nBlackCountDownTime = 1;
            }

        }

        /// <summary>
        /// Empty text returns at once, so clearing the box leaves it empty instead of forcing 1.
        /// </summary>
        private void TextBoxBlackTimeDelay_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(TextBoxBlackTimeDelay.Text))
            {
                return;
            }
            // With more than three characters, the last one is dropped, so 1234 becomes 123, and
            // the caret moves to the end. Assigning Text re-enters this handler with the shorter
            // text.
            if (TextBoxBlackTimeDelay.Text.Length > 3)
            {
                TextBoxBlackTimeDelay.Text = TextBoxBlackTimeDelay.Text.Remove(TextBoxBlackTimeDelay.Text.Length - 1, 1);
                TextBoxBlackTimeDelay.SelectionStart = TextBoxBlackTimeDelay.Text.Length;
            }
            // The first non-digit found is removed; assigning Text re-enters this handler, which
            // removes any further ones. Typing 1a2 leaves 12.
            foreach (var item in TextBoxBlackTimeDelay.Text)
            {
                if (!char.IsDigit(item))
                {
                    TextBoxBlackTimeDelay.Text = TextBoxBlackTimeDelay.Text.Remove(TextBoxBlackTimeDelay.Text.IndexOf(item), 1);
                    TextBoxBlackTimeDelay.SelectionStart = TextBoxBlackTimeDelay.Text.Length;
                    break;
                }
            }

            // Text that fails to parse counts as 0. A value below 1, such as 0 or 00, resets the
            // box to 1, and a value above 999 resets it to 999; either reset also gives the box
            // focus.
            int nValue;
            try
            {
                nValue = Convert.ToInt32(TextBoxBlackTimeDelay.Text);
            }
            catch
            {
                nValue = 0;
            }
            if (nValue < 1)
            {
                nValue = 1;
                TextBoxBlackTimeDelay.Text = "1";
                TextBoxBlackTimeDelay.Focus();
            }
            if (nValue > 999)
            {
                nValue = 999;
                TextBoxBlackTimeDelay.Text = "999";
                TextBoxBlackTimeDelay.Focus();
            }
        }

    }
}
