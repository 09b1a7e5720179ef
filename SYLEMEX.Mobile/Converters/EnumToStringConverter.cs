using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    /// <summary>
    /// Shows an enum value by its name and reads a chosen name back into the bound enum type.
    /// </summary>
    public class EnumToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value?.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is string name ? Enum.Parse(targetType, name) : null;
        }
    }
}
