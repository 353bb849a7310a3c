/*
 * Holds one shared view model, created on first access through Current, whose UI language
 * definition raises change notifications for both LanguageDefn and its CurrentLanguage alias, so
 * XAML bindings to either refresh together.
 */
using CymeTia.Langs.Localization;
namespace CymeTia.ViewModel
{
    public class CommonViewModel : VModelBase
    {
        public string language;

        private static CommonViewModel _current = null;
        /// <summary>
        /// Private, so the only instance comes through Current.
        /// </summary>
        private CommonViewModel()
        {
            _languageDefn = null;
        }
        public static CommonViewModel Current
        {
            get
            {
                if (_current == null)
                {
                    _current = new CommonViewModel();
                }
                return _current;
            }
        }

        UILanguageDefn _languageDefn;
        public UILanguageDefn LanguageDefn {
            get { return _languageDefn; }
            set
            {
                // Assigning the same value raises no notifications.
                if (_languageDefn != value)
                {
                    _languageDefn = value;
                    OnPropertyChanged("LanguageDefn");
                    // CurrentLanguage only returns LanguageDefn and raises nothing itself, so its
                    // bindings refresh only through this call.
                    OnPropertyChanged("CurrentLanguage");
                }
            }
        }

        /// <summary>
        /// XAML 绑定用的名字，即 LanguageDefn
        /// </summary>
        public UILanguageDefn CurrentLanguage { get { return LanguageDefn; } }

    }
}
