/*
 * Maps schedules to and from the schedules, daily_schedule, schedule_interval and channel_schedule
 * tables, each call in its own database context. LoadSchedules rebuilds each schedule with one day
 * plan per stored day type, and Save rewrites all eight day plans from the schedule.
 * LoadChannelScheduleIds and Update read and replace the link between a channel and its schedule.
 * Remove deletes dependent rows before the schedule row itself. Day types 1 to 7 map to DayOfWeek
 * through modulo 7, and interval times are stored as date-times on one fixed day.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    /// <summary>
    /// schedules, daily_schedule (day_type 1-7 Monday to Sunday, 8 holiday), schedule_interval
    /// (times on 2000-01-01) and channel_schedule.
    /// </summary>
    public class ScheduleSettingsRepository : IScheduleSettingsRepository
    {
        /// <summary>
        /// Day types 1 to 7 are weekdays, so the holiday plan uses the next value, 8, which is also
        /// the upper bound of the loop in Save.
        /// </summary>
        private const long HolidayDayType = 8;
        /// <summary>
        /// Interval times are stored as date-times on this day: a start of 08:30 is written as
        /// 2000-01-01 08:30 and read back as a TimeSpan of 08:30 by subtracting this date.
        /// </summary>
        private static readonly DateTime IntervalDate = new DateTime(2000, 1, 1);

        public List<Schedule> LoadSchedules()
        {
            using (var db = new JalteVikEntities())
            {
                // The include loads day plans and their intervals in the same query, so the loops
                // below do not open further reads.
                var rows = db.schedules.Include("daily_schedule.schedule_interval").OrderBy(s => s.id).ToList();
                var result = new List<Schedule>();
                foreach (var row in rows)
                {
                    var schedule = new Schedule { Id = row.id, Name = row.name, IsPermanent = row.is_permanent };
                    foreach (var day in row.daily_schedule)
                    {
                        var daily = new DailySchedule();
                        // Intervals are added in start-time order, whatever order the rows come
                        // back in.
                        foreach (var interval in day.schedule_interval.OrderBy(i => i.start_time))
                        {
                            daily.Add(new ScheduleInterval(interval.start_time - IntervalDate, interval.stop_time - IntervalDate));
                        }
                        if (day.day_type_id == HolidayDayType)
                        {
                            schedule.HolidaySchedule = daily;
                        }
                        else
                        {
                            // Modulo 7 turns day type 7 into 0, which is DayOfWeek.Sunday, while
                            // types 1 to 6 map directly to Monday through Saturday.
                            schedule.AddOrUpdateDayOfWeekDailySchedule((DayOfWeek)(day.day_type_id % 7), daily);
                        }
                    }
                    result.Add(schedule);
                }
                return result;
            }
        }

        /// <summary>Channel id to schedule id.</summary>
        public Dictionary<long, long> LoadChannelScheduleIds()
        {
            using (var db = new JalteVikEntities())
            {
                // When a channel is linked to more than one schedule, only the first link returned
                // is kept, so each channel appears once as a key.
                return db.channels.SelectMany(c => c.schedules.Select(s => new { channelId = c.id, scheduleId = s.id }))
                    .ToList().GroupBy(l => l.channelId).ToDictionary(g => g.Key, g => g.First().scheduleId);
            }
        }

        /// <summary>Writes the schedule and its day plans; returns its id.</summary>
        public long Save(ISchedule schedule)
        {
            using (var db = new JalteVikEntities())
            {
                // An Id of 0, or an Id with no stored row, creates a new schedule row, and the
                // generated id is returned after SaveChanges.
                var row = schedule.Id == 0 ? null : db.schedules.Include("daily_schedule.schedule_interval").FirstOrDefault(s => s.id == schedule.Id);
                if (row == null)
                {
                    row = db.schedules.Add(new schedule());
                }
                row.name = schedule.Name;
                row.is_permanent = schedule.IsPermanent;
                // Existing day plans and their intervals are deleted rather than merged, so the
                // eight plans written below fully replace whatever was stored.
                foreach (var day in row.daily_schedule.ToList())
                {
                    db.schedule_interval.RemoveRange(day.schedule_interval.ToList());
                    db.daily_schedule.Remove(day);
                }
                // This writes one row for each of the seven weekdays and one for holidays, even
                // when a plan has no intervals; a weekday plan comes from
                // GetDailyScheduleByDayOfWeek using the same modulo 7 mapping as LoadSchedules.
                for (long dayType = 1; dayType <= HolidayDayType; dayType++)
                {
                    var daily = dayType == HolidayDayType ? schedule.HolidaySchedule : schedule.GetDailyScheduleByDayOfWeek((DayOfWeek)(dayType % 7));
                    var dayRow = new daily_schedule { day_type_id = dayType, schedule = row };
                    foreach (var interval in daily.Intervals)
                    {
                        dayRow.schedule_interval.Add(new schedule_interval { start_time = IntervalDate + interval.Start, stop_time = IntervalDate + interval.Stop });
                    }
                    db.daily_schedule.Add(dayRow);
                }
                db.SaveChanges();
                return row.id;
            }
        }

        /// <summary>Deletes the schedule with its day plans, holiday dates and channel links.</summary>
        public void Remove(long scheduleId)
        {
            using (var db = new JalteVikEntities())
            {
                // The channels and holiday dates are included so their links can be removed in the
                // same SaveChanges; an id with no stored row returns without doing anything.
                var row = db.schedules.Include("daily_schedule.schedule_interval").Include(s => s.channels).Include(s => s.holiday_date).FirstOrDefault(s => s.id == scheduleId);
                if (row == null)
                {
                    return;
                }
                foreach (var day in row.daily_schedule.ToList())
                {
                    db.schedule_interval.RemoveRange(day.schedule_interval.ToList());
                    db.daily_schedule.Remove(day);
                }
                db.holiday_date.RemoveRange(row.holiday_date.ToList());
                // Clearing the collection removes only the channel links; the channels themselves
                // stay.
                row.channels.Clear();
                db.schedules.Remove(row);
                db.SaveChanges();
            }
        }

        public void Update(IScheduleSettings settings)
        {
            using (var db = new JalteVikEntities())
            {
                foreach (var link in settings.ChannelSchedules)
                {
                    // Links whose channel or schedule is no longer stored are skipped, and the
                    // rest are written together by the single SaveChanges below.
                    var channel = db.channels.Include(c => c.schedules).FirstOrDefault(c => c.id == link.Key);
                    var schedule = db.schedules.Find(link.Value.Id);
                    if (channel == null || schedule == null)
                    {
                        continue;
                    }
                    // Clearing before adding leaves each updated channel linked to exactly one
                    // schedule, the one given in the settings.
                    channel.schedules.Clear();
                    channel.schedules.Add(schedule);
                }
                db.SaveChanges();
            }
        }
    }
}
