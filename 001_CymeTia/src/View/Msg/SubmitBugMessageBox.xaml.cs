/*
 * Displays a message window whose only code-behind behavior is closing itself when its close
 * button is clicked.
 */
using System.Windows;
using System.Windows.Controls;

namespace CymeTia.View.Msg
{
    /// <summary>
    /// SubmitBugMessageBox.xaml 的交互逻辑
    /// </summary>
    public partial class SubmitBugMessageBox : Window
    {
        public SubmitBugMessageBox()
        {
            InitializeComponent();
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
