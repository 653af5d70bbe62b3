/*
 * Keeps, for a single day, a list of recording intervals per channel, built from the channel
 * schedules in the archive settings. IsRecordTime answers from that plan and rebuilds the whole
 * plan under the same lock when asked about another date. Since _day starts at its default value,
 * the first question always builds it. InitializeDailySchedule rebuilds every channel or only the
 * listed ones, then raises PlanChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// The plan of one day: for each channel with a schedule, the intervals it records in.
    /// Schedule 1 records the whole day, schedule 2 never. A question about another day than the
    /// planned one rebuilds the plan for that day first (the start, midnight).
    /// </summary>
    public class RecordPlanner : IRecordPlanner
    {
        private readonly IArchiveSettings _archiveSettings;
        private readonly Dictionary<long, List<IScheduleInterval>> _plan = new Dictionary<long, List<IScheduleInterval>>();
        private readonly object _lock = new object();
        /// <summary>
        /// The date the whole plan was built for; a rebuild for listed channels only leaves it
        /// unchanged.
        /// </summary>
        private DateTime _day;

        public RecordPlanner(IArchiveSettings archiveSettings)
        {
            _archiveSettings = archiveSettings;
        }

        /// <summary>Raised after the plan is rebuilt.</summary>
        public event EventHandler PlanChanged;

        public void InitializeDailySchedule(DateTime day, List<long> channelIds = null)
        {
            Rebuild(day, channelIds);
            var handler = PlanChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        public bool IsRecordTime(long channelId, DateTime time)
        {
            lock (_lock)
            {
                if (time.Date != _day)
                {
                    // The lock is reentrant, so Rebuild can take it again inside this one.
                    Rebuild(time, null);
                }
                List<IScheduleInterval> intervals;
                // Intervals are half-open: with 08:00–12:00, 11:59:59 records and 12:00 does not.
                // A channel with no plan entry never records.
                return _plan.TryGetValue(channelId, out intervals)
                    && intervals.Any(i => i.Start <= time.TimeOfDay && time.TimeOfDay < i.Stop);
            }
        }

        private void Rebuild(DateTime day, List<long> channelIds)
        {
            lock (_lock)
            {
                if (channelIds == null)
                {
                    _day = day.Date;
                    _plan.Clear();
                }
                // ToList copies the links before the loop walks them.
                foreach (var link in _archiveSettings.ScheduleSettings.ChannelSchedules.ToList())
                {
                    if (channelIds == null || channelIds.Contains(link.Key))
                    {
                        _plan[link.Key] = PlanOfDay(link.Value, day);
                    }
                }
            }
        }

        private static List<IScheduleInterval> PlanOfDay(ISchedule schedule, DateTime day)
        {
            switch (schedule.Id)
            {
                case 1:
                    // Every TimeOfDay is under one day, so this interval covers the whole day.
                    return new List<IScheduleInterval> { new ScheduleInterval(TimeSpan.Zero, TimeSpan.FromDays(1)) };
                case 2:
                    return new List<IScheduleInterval>();
                default:
                    // Only the list is new; its interval objects are the schedule's own.
                    return schedule.GetDailyScheduleByDayOfWeek(day.DayOfWeek).Intervals.ToList();
            }
        }
    }
}
