/*
 * Moves a date back to the most recent chosen weekday and drops the time of day.
 */
using System;

namespace SYLEMEX.Mobile.Models.Common
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            // Adding 7 keeps the value non-negative before the modulo. Wednesday (3) with Monday
            // (1) gives (7+2)%7=2 days back. Sunday (0) with Monday gives 6 days back. The same
            // weekday gives 0.
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }
    }
}
