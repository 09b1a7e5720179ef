/*
 * Projects a List of ServiceReportTimeModel to their Label strings. Only that exact List type
 * matches, so other sequences and null give null. An empty list gives an empty list.
 */
using SYLEMEX.Mobile.Models.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class ReportTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is List<ServiceReportTimeModel> reportTimes)
            {
                return reportTimes.Select(x => x.Label).ToList();
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
