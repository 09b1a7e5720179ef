using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    /// <summary>
    /// Greys out a view whose bound flag says it is disabled (true); otherwise it stays clear.
    /// </summary>
    public class ViewVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is bool b && b ? Color.LightGray : Color.Transparent;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
