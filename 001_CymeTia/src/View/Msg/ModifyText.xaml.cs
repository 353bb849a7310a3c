/*
 * Dialog that shows editable text; OK closes it and passes the edited text to the shared login
 * view model's ResetUserInfo, while Cancel only closes it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CymeTia.Common.APSla;

namespace CymeTia.View.Msg
{
    /// <summary>
    /// ModifyText.xaml 的交互逻辑
    /// </summary>
    public partial class ModifyText : Window
    {
        public ModifyText()
        {
            this.InitializeComponent();
        }


        public ModifyText(string text)
        {
            this.InitializeComponent();
            tb_text.Text = text;
        }


        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
            // This runs after Close, so the dialog is already gone when ResetUserInfo is called.
            CoolMainContent.loginViewModel.ResetUserInfo(tb_text.Text);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
