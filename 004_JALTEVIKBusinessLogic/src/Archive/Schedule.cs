/*
 * Holds a weekly schedule as seven DailySchedule objects, one per DayOfWeek, plus a holiday day,
 * each a list of start–stop intervals. Copying and cloning build new DailySchedule and
 * ScheduleInterval objects, so a copy shares no day or interval with its source. HasSameFields
 * then compares a copy with its original by value, and MergeIntervals rewrites each day in place.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class Schedule : ISchedule
    {
        private readonly Dictionary<DayOfWeek, IDailySchedule> _days = new Dictionary<DayOfWeek, IDailySchedule>();

        public Schedule()
        {
            // Every day starts with an empty plan, so GetDailyScheduleByDayOfWeek always finds an
            // entry.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                _days[day] = new DailySchedule();
            }
            HolidaySchedule = new DailySchedule();
        }

        public long Id { get; set; }
        public string Name { get; set; }
        public bool IsPermanent { get; set; }
        public IDailySchedule HolidaySchedule { get; set; }

        public bool IsInErrorState
        {
            // An interval of zero length also counts as an error: 10:00–10:00 is one.
            get { return AllDays().Any(d => d.Intervals.Any(i => i.Stop <= i.Start)); }
        }

        public IDailySchedule GetDailyScheduleByDayOfWeek(DayOfWeek dayOfWeek)
        {
            return _days[dayOfWeek];
        }

        public void AddOrUpdateDayOfWeekDailySchedule(DayOfWeek dayOfWeek, IDailySchedule dailySchedule)
        {
            _days[dayOfWeek] = dailySchedule;
        }

        public void MergeIntervals()
        {
            // AddOrUpdateDayOfWeekDailySchedule can put one DailySchedule under several days;
            // Distinct makes sure it is merged once.
            foreach (var day in AllDays().Distinct())
            {
                var merged = new List<IScheduleInterval>();
                foreach (var interval in day.Intervals.OrderBy(i => i.Start))
                {
                    var last = merged.LastOrDefault();
                    // Touching intervals join as well as overlapping ones: 08:00–10:00 and
                    // 10:00–12:00 become 08:00–12:00, and 08:00–12:00 with 09:00–11:00 stays
                    // 08:00–12:00.
                    if (last != null && interval.Start <= last.Stop)
                    {
                        if (interval.Stop > last.Stop)
                        {
                            last.Stop = interval.Stop;
                        }
                    }
                    else
                    {
                        // A copy, so widening last.Stop later leaves the day's own interval
                        // objects untouched.
                        merged.Add(new ScheduleInterval(interval.Start, interval.Stop));
                    }
                }
                // The day object is refilled in place, so every holder of it sees the merged
                // intervals.
                day.RemoveAll();
                merged.ForEach(day.Add);
            }
        }

        public void CopyScheduleFields(ISchedule schedule)
        {
            Id = schedule.Id;
            Name = schedule.Name;
            IsPermanent = schedule.IsPermanent;
            // Each day gets a new DailySchedule, so the source's day objects are not shared.
            foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
            {
                var copy = new DailySchedule();
                copy.CopyDailyScheduleFields(schedule.GetDailyScheduleByDayOfWeek(day));
                _days[day] = copy;
            }
            var holiday = new DailySchedule();
            holiday.CopyDailyScheduleFields(schedule.HolidaySchedule);
            HolidaySchedule = holiday;
        }

        public object Clone()
        {
            var clone = new Schedule();
            clone.CopyScheduleFields(this);
            return clone;
        }

        /// <summary>True when the other schedule has the same name and the same intervals each day.</summary>
        public bool HasSameFields(ISchedule schedule)
        {
            // Id and IsPermanent are not compared, and intervals must match in order: 08–10 then
            // 12–14 differs from 12–14 then 08–10.
            return Name == schedule.Name
                && Enum.GetValues(typeof(DayOfWeek)).Cast<DayOfWeek>().All(d => DailySchedule.SameIntervals(_days[d], schedule.GetDailyScheduleByDayOfWeek(d)))
                && DailySchedule.SameIntervals(HolidaySchedule, schedule.HolidaySchedule);
        }

        private IEnumerable<IDailySchedule> AllDays()
        {
            // The holiday day is included as the last item.
            return _days.Values.Concat(new[] { HolidaySchedule });
        }
    }

    public class DailySchedule : IDailySchedule
    {
        private readonly ObservableCollection<IScheduleInterval> _intervals = new ObservableCollection<IScheduleInterval>();

        public IEnumerable<IScheduleInterval> Intervals
        {
            get { return _intervals; }
        }

        public void Add(IScheduleInterval interval)
        {
            _intervals.Add(interval);
        }

        public void Remove(IScheduleInterval interval)
        {
            _intervals.Remove(interval);
        }

        public void RemoveAll()
        {
            _intervals.Clear();
        }

        public void CopyDailyScheduleFields(IDailySchedule dailySchedule)
        {
            // The copies are made before Clear, so copying a day onto itself keeps its intervals.
            var copies = dailySchedule.Intervals.Select(i => new ScheduleInterval(i.Start, i.Stop)).ToList();
            _intervals.Clear();
            copies.ForEach(_intervals.Add);
        }

        internal static bool SameIntervals(IDailySchedule a, IDailySchedule b)
        {
            // Tuples compare by value, so distinct interval objects with the same times match.
            return a.Intervals.Select(i => Tuple.Create(i.Start, i.Stop)).SequenceEqual(b.Intervals.Select(i => Tuple.Create(i.Start, i.Stop)));
        }
    }

    public class ScheduleInterval : IScheduleInterval
    {
        public ScheduleInterval(TimeSpan start, TimeSpan stop)
        {
            Start = start;
            Stop = stop;
        }

        public TimeSpan Start { get; set; }
        public TimeSpan Stop { get; set; }
    }
}
