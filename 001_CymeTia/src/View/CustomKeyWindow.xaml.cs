/*
 * Edits the click, double-click and long-press settings of the up or down key through a
 * CustomKeyViewModel. That view model is loaded from the registry value for the chosen key. OK
 * saves the settings to the registry and uninstalls the view model's hook, then closes the window.
 * The Closed handler uninstalls the hook again.
 */
using System;
using System.Windows;
using CymeTia.Common;
using CymeTia.Helper;
using CymeTia.ViewModel;

namespace CymeTia.View
{
    /// <summary>
    /// CustomKeyWindow.xaml 的交互逻辑：编辑上键或下键的单击、双击、长按功能
    /// </summary>
    public partial class CustomKeyWindow : Window
    {
        private CustomKeyViewModel viewModel = new CustomKeyViewModel();

        public CustomKeyWindow(eCustomKeyType type)
        {
            InitializeComponent();
            viewModel.bUpKey = type == eCustomKeyType.Up;
            viewModel.bDownKey = type == eCustomKeyType.Down;
            // The registry value is chosen by type: UpKeyCustom for Up, and DownKeyCustom for
            // anything else.
            viewModel.InitData(RegistryHelper.GetValue(type == eCustomKeyType.Up ? "UpKeyCustom" : "DownKeyCustom"));
            tb_title.Text = type == eCustomKeyType.Up ? "上一页" : "下一页";
            DataContext = viewModel;
        }

        /// <summary>
        /// 保存自定义按键并卸载快捷键监听
        /// </summary>
        public void SaveCustomKey()
        {
            viewModel.SaveConfigToRegister();
            viewModel.UninstallHook();
        }

        private void btn_OK_Click(object sender, RoutedEventArgs e)
        {
            SaveCustomKey();
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            viewModel.UninstallHook();
        }
    }
}
