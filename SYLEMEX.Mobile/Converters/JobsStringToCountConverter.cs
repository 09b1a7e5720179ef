using System;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    /// <summary>
    /// Turns a comma separated list of jobs into the number of jobs in it.
    /// </summary>
    public class JobsStringToCountConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var jobs = value as string ?? string.Empty;
            return jobs.Split(',').Count(x => !string.IsNullOrWhiteSpace(x)).ToString(culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
