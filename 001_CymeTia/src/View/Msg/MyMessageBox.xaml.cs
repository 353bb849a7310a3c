/*
 * Modal confirmation box that shows a message. The static Show builds it, attaches the owner and
 * blocks until OK or Cancel sets DialogResult to true or false, which Show then returns.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeTia.View.Msg
{
    /// <summary>
    /// MyMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class MyMessageBox : Window
    {
        public MyMessageBox()
        {
            this.InitializeComponent();
        }

        public MyMessageBox(string msg)
        {
            this.InitializeComponent();
            message.Text = msg;
        }

        public static bool? Show(Window owner, string msg)
        {
            MyMessageBox win = new MyMessageBox(msg);
            win.Owner = owner;
            // With no owner the window has nothing to center on, so it centers on the screen
            // instead.
            if (owner == null)
            {
                win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            return win.ShowDialog();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
