using System;

namespace Fenrivel.Utility
{
    /// <summary>
    /// Calendar-day arithmetic on local dates.
    /// </summary>
    public static class DateTimeUtility
    {
        /// <summary>
        /// Whole calendar days from the date to today (0 on the same day).
        /// </summary>
        public static int DaysSince(DateTime date)
        {
            return (DateTime.Now.Date - date.Date).Days;
        }

        /// <summary>
        /// True once at least the given number of days has passed since the date.
        /// </summary>
        public static bool IsTodayPassForDays(DateTime date, int days)
        {
            return DaysSince(date) >= days;
        }
    }
}
