/*
 * Rolls a date back to midnight of the given weekday, e.g. Wednesday to Monday.
 */
using System;

namespace Crowd.Alerting
{
    public static class DateTimeExtensions
    {
        public static DateTime StartOfWeek(this DateTime dt, DayOfWeek startOfWeek)
        {
            int diff = (7 + (dt.DayOfWeek - startOfWeek)) % 7;
            return dt.AddDays(-1 * diff).Date;
        }
    }

}
