/*
 * Modal OK/Cancel prompt whose content comes from its markup; Show attaches the owner and returns
 * true for OK and false for Cancel.
 */
using System.Windows;

namespace CymeTia.View.Msg
{
    /// <summary>
    /// PhysicalLaserMsg.xaml 的交互逻辑
    /// </summary>
    public partial class PhysicalLaserMsg : Window
    {
        public PhysicalLaserMsg()
        {
            InitializeComponent();
        }

        public static bool? Show(Window owner)
        {
            PhysicalLaserMsg win = new PhysicalLaserMsg();
            win.Owner = owner;

            // Blocks until a button is pressed or the window closes; closing without a button also
            // gives false.
            return win.ShowDialog();
        }

        private void btn_Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }
    }
}
