/*
 * Joins three nullable dates from a multi-binding into a "MMM dd-MMM dd" range label.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class DateTimeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var dateFrom = (DateTime?) values[0];
            var dateTo = (DateTime?) values[1];
            var serviceDateTo = (DateTime?) values[2];

            // A set third value takes the start slot over the first. For example, (Mar 01, Mar 05,
            // null) gives "Mar 01-Mar 05", and a third value of Mar 03 gives "Mar 03-Mar 05".
            var dateFromString = serviceDateTo != null ? serviceDateTo.Value.ToString("MMM dd") : dateFrom != null ? dateFrom.Value.ToString("MMM dd") : string.Empty;
            var dateToString = dateTo != null ? dateTo.Value.ToString("MMM dd") : string.Empty;

            // The dash is always added, so three nulls give "-".
            return dateFromString + "-" + dateToString;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
