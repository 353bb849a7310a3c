/*
 * Holds two one-way WPF converters that read the current language from CommonViewModel.Current.
 * One maps a ConverterParameter key to localized text, and the other maps an "hN" parameter to a
 * font size.
 */
using CymeTia.ViewModel;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CymeTia
{
    /// <summary>
    /// 多语言文字：ConverterParameter 为文字键，返回当前语言的文字（绑定 CurrentLanguage，切换语言时刷新）
    /// </summary>
    public class LanguageConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Before any language is loaded, the key itself is shown.
            string key = parameter as string;
            if (CommonViewModel.Current.LanguageDefn == null)
                return key;
            return CommonViewModel.Current.LanguageDefn.GetTextValue(key);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // One-way only, so a TwoWay binding would throw when it writes back.
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 多语言字号：ConverterParameter 为字号名 h1..h12（数字越大字越小），英文字号比中文小 2
    /// </summary>
    public class LanguageFontSizeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Substring(1) drops the leading letter, so "h6" gives 6; a parameter that is not a
            // letter followed by digits makes int.Parse throw.
            int level = int.Parse(((string)parameter).Substring(1));
            double size = 36 - 2 * level;       // h6 → 24, h11 → 14
            if (CommonViewModel.Current.LanguageDefn != null && CommonViewModel.Current.LanguageDefn.Language == "en_us")
                size -= 2;
            return size;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
