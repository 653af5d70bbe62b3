/*
 * Lists the schedule copy actions: reset or fill the selected day, copy it to all days with or
 * without holidays, or copy into it from one named day.
 */
namespace JALTEVIK.ViewModels.Archive
{
    /// <summary>
    /// Enumeration for mode of coping schedule actions
    /// </summary>
    public enum ScheduleCopy
    {
        /// <summary>
        /// No member has an explicit value, so each takes its position counted from 0.
        /// </summary>
        ResetSelectedDailySchedule,
        AddFullIntervalToSelectedSchedule,

        CopySelectedDailyScheduleToAllDays,
        CopySelectedDailyScheduleToAllDaysAndHolidays,

        CopySelectedDailyScheduleFromMonday,
        CopySelectedDailyScheduleFromTuesday,
        CopySelectedDailyScheduleFromWednesday,
        CopySelectedDailyScheduleFromThursday,
        CopySelectedDailyScheduleFromFriday,
        CopySelectedDailyScheduleFromSaturday,
        CopySelectedDailyScheduleFromSunday,
        CopySelectedDailyScheduleFromHoliday
    }
}
