/*
 * Maps a question type name to a hex color string. "Heading" gives blue, and every other value,
 * including null and non-strings, gives white.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class QuestionHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Matching is exact and case-sensitive, so "heading" gives white.
            if (value is string name)
            {
                if (name == "Text Answer")
                {
                    return "#FFFFFF";
                }
                else if (name == "Heading")
                {
                    return "#007BFF"; //Dark Blue
                }
            }
            return "#FFFFFF";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
