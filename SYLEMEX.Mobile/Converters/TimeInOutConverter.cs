/*
 * Converts between decimal hours and "HH:mm" text for a two-way binding. Convert formats a
 * non-zero decimal through ConvertTimeToString, rounding to the nearest minute and keeping the
 * sign. ConvertBack parses text through TimeStringToFloat and returns Binding.DoNothing when
 * parsing fails, so the source keeps its value.
 */
using System;
using SYLEMEX.Mobile.Models.Common;
using System.Globalization;
using Xamarin.Forms;

namespace SYLEMEX.Mobile.Converters
{
    public class TimeInOutConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            decimal? number;
            // Only a boxed decimal matches, so a double or int source gives null.
            if (value is decimal)
                number = (decimal)value;
            else
                return null;
            return Convert(number);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is string timeStr)
            {
                try
                {
                    return TimeStringToFloat(timeStr);
                }
                catch (FormatException)
                {
                    // Empty or non-numeric text is rejected and the bound value is kept.
                    return Binding.DoNothing;
                }
            }
            // Non-string input, including null, gives null.
            return null;
        }

        private string Convert(decimal? time)
        {
            if (!time.HasValue)
                return null;
            // Zero shows as null rather than "00:00".
            if (time.Value != 0)
                return ConvertTimeToString(time.Value);
            return null;
        }

        private string ConvertTimeToString(decimal number)
        {
            try
            {
                // Formatting works on the absolute value and puts the minus back at the end, so
                // -1.5 gives "-01:30".
                var sign = number < 0 ? -1 : 1;
                number *= sign;
                var hourPart = Math.Floor(number);
                decimal fraction = number - hourPart;
                decimal oneMinute = 1m / 60m;
                // Rounds the fraction to the nearest minute. 2.9999 gives 60 minutes, which is
                // carried into the hour, so it shows as "03:00".
                fraction = oneMinute * Math.Round(fraction / oneMinute);
                if (Math.Floor(fraction * 60m) >= 60)
                {
                    hourPart++;
                    fraction = 0;
                }
                string minutePartStr = $"{Math.Floor(fraction * 60m)}";
                if (minutePartStr.Length < 2)
                {
                    minutePartStr = "0" + minutePartStr;
                }
                string hourPartStr = hourPart.ToString(CultureInfo.InvariantCulture);
                // Hours below 10 get a leading zero, and larger hours print in full, so 123.5
                // gives "123:30".
                if (hourPart < 10)
                {
                    hourPartStr = $"0{hourPart}";
                }
                var signStr = sign == 1 ? "" : "-";
                return signStr + hourPartStr + ":" + minutePartStr;
            }
            catch (Exception)
            {
                // Any failure while formatting gives null, the same as zero.
                return null;
            }
        }

        public decimal TimeStringToFloat(string time)
        {
            // Text after the last space is dropped, so "01:45 hrs" parses as "01:45".
            int index = time.LastIndexOf(' ');
            string newTime = time;
            if (index > -1)
            {
                newTime = time.Substring(0, index);
            }
            string[] timePart = newTime.Split(':');
            // Throws on empty or non-numeric text, which ConvertBack rejects.
            int hours = int.Parse(timePart[0]);
            // Text with no colon gives 0 minutes, so "2" gives 2. The sign test reads the text
            // rather than hours, so "-00:30" gives -0.5 even though hours parse as 0.
            int minutes = timePart.Length > 1 ? int.Parse(timePart[1]) : 0;
            // For example, "01:45" gives 1.75, and "-01:30" gives -1.5.
            return timePart[0].StartsWith("-") ? hours - (minutes / 60m) : hours + (minutes / 60m);
        }
    }
}
