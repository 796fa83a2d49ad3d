using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace PhotoMizer3.Utils
{
    /// <summary>
    /// Shows an element while the bound value is true and hides it otherwise. Unlike
    /// BooleanToVisibilityConverter it keeps the element's place in the layout, so its size can
    /// still be measured.
    /// </summary>
    class BooleanToHiddenConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)value ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (Visibility)value == Visibility.Visible;
        }
    }
}
