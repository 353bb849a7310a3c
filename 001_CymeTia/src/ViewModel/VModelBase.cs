/*
 * Base for view models: OnPropertyChanged raises PropertyChanged with the given name when a
 * handler is attached, so bindings refresh.
 */
using System.ComponentModel;

namespace CymeTia.ViewModel
{
    /// <summary>
    /// 视图模型基类：属性变化通知
    /// </summary>
    public class VModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
