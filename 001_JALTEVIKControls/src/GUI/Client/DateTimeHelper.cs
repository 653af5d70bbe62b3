/*
 * Day bounds and date-plus-time composition for filter periods; every method drops the time of its
 * input date first.
 */
using System;

namespace GUI.Client
{
    public static class DateTimeHelper
    {
        /// <summary>
        /// 00:00:00 дня
        /// </summary>
        public static DateTime DayStartDate(DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// 23:59:59 дня
        /// </summary>
        public static DateTime DayEndDate(DateTime date)
        {
            // 5 Mar 14:20 gives 5 Mar 23:59:59, the last whole second of that day.
            return date.Date.AddDays(1).AddSeconds(-1);
        }

        public static DateTime NewDate(DateTime date, TimeSpan time)
        {
            // 5 Mar 10:00 with 08:30 gives 5 Mar 08:30; a time of more than 24 hours rolls over
            // into the next day.
            return date.Date + time;
        }
    }
}
