using System;
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// A weekly recording schedule: a day plan for each day of the week and one for holidays.
    /// Id 0 means not stored yet; ids 1 (Continuous) and 2 (Stop) are the permanent ones.
    /// </summary>
    public interface ISchedule : ICloneable
    {
        long Id { get; }
        string Name { get; set; }
        bool IsPermanent { get; }
        /// <summary>True when an interval does not end after it starts.</summary>
        bool IsInErrorState { get; }
        IDailySchedule HolidaySchedule { get; set; }

        IDailySchedule GetDailyScheduleByDayOfWeek(DayOfWeek dayOfWeek);
        void AddOrUpdateDayOfWeekDailySchedule(DayOfWeek dayOfWeek, IDailySchedule dailySchedule);
        /// <summary>Sorts each day's intervals and joins those that overlap or touch.</summary>
        void MergeIntervals();
        /// <summary>Takes the id, name and copies of the day plans of the other schedule.</summary>
        void CopyScheduleFields(ISchedule schedule);
    }

    public interface IDailySchedule
    {
        IEnumerable<IScheduleInterval> Intervals { get; }

        void Add(IScheduleInterval interval);
        void Remove(IScheduleInterval interval);
        void RemoveAll();
        /// <summary>Replaces the intervals with copies of the other day's.</summary>
        void CopyDailyScheduleFields(IDailySchedule dailySchedule);
    }

    public interface IScheduleInterval
    {
        TimeSpan Start { get; set; }
        TimeSpan Stop { get; set; }
    }
}
