/*
 * Returns true only for the exact, case-sensitive string "Text Answer". "Heading", other strings,
 * null and non-strings all give false.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class QuestionPickerIsVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string name)
            {
                if (name == "Text Answer")
                {
                    return true;
                }
                else if (name == "Heading")
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// ConvertBack throws, so the binding must be one-way.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
