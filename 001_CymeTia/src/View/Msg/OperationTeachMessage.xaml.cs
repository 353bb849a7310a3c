/*
 * Modal message window. Its static Show can replace the default message from the markup and
 * returns the dialog result: OK gives true, Restart gives false, and the close button leaves
 * DialogResult unset, so ShowDialog returns false.
 */
using System.Windows;

namespace CymeTia.View.Msg
{
    /// <summary>
    /// OperationTeachMessage.xaml 的交互逻辑
    /// </summary>
    public partial class OperationTeachMessage : Window
    {
        public OperationTeachMessage()
        {
            InitializeComponent();
        }

        public static bool? Show(Window owner, string msg = "")
        {
            OperationTeachMessage win = new OperationTeachMessage();
            win.Owner = owner;
            // A null or empty msg keeps the text defined in the markup.
            if (!string.IsNullOrEmpty(msg))
            {
                win.message.Text = msg;
            }
            return win.ShowDialog();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void btnRestart_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
