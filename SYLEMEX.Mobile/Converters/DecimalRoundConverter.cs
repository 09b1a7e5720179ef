using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    /// <summary>
    /// Rounds a decimal (or a decimal held in a string) to two places. The parameter picks the
    /// format: true groups thousands ("1,234.50"), false keeps both places ("1234.50"), and no
    /// parameter drops trailing zeros ("1234.5"), which also suits the editable fields.
    /// </summary>
    public class DecimalRoundConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal number;
            if (value is decimal d)
                number = d;
            else if (value is string s && decimal.TryParse(s, NumberStyles.Number, culture, out var parsed))
                number = parsed;
            else
                return value;

            number = Math.Round(number, 2);
            switch (parameter)
            {
                case true:
                    return number.ToString("N2", culture);
                case false:
                    return number.ToString("F2", culture);
                default:
                    return number.ToString("0.##", culture);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string s && decimal.TryParse(s, NumberStyles.Number, culture, out var number))
                return number;

            return targetType == typeof(decimal) ? 0m : (object)null;
        }
    }
}
