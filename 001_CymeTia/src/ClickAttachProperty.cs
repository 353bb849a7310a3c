using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CymeTia
{
    /// <summary>
    /// 附加属性：按钮单击时执行 ClickCloseCommand 所绑定的命令（绑定值不是命令时不做任何事）
    /// </summary>
    public static class ClickAttachProperty
    {
        public static readonly DependencyProperty ClickCloseCommandProperty =
            DependencyProperty.RegisterAttached("ClickCloseCommand", typeof(object), typeof(ClickAttachProperty),
                new PropertyMetadata(null, OnClickCloseCommandChanged));

        public static object GetClickCloseCommand(DependencyObject obj)
        {
            return obj.GetValue(ClickCloseCommandProperty);
        }

        public static void SetClickCloseCommand(DependencyObject obj, object value)
        {
            obj.SetValue(ClickCloseCommandProperty, value);
        }

        private static void OnClickCloseCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ButtonBase button)
            {
                button.Click -= Button_Click;
                button.Click += Button_Click;
            }
        }

        private static void Button_Click(object sender, RoutedEventArgs e)
        {
            ButtonBase button = (ButtonBase)sender;
            if (GetClickCloseCommand(button) is ICommand command && command.CanExecute(button))
            {
                command.Execute(button);
            }
        }
    }
}
