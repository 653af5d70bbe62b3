/*
 * Loads the stored schedules into Schedules and links each channel to the loaded schedule object
 * with its stored id. Channel links change only in memory here. Schedules are written one by one
 * by SaveSchedule and removed by RemoveScheduleById. CheckScheduleChanges compares an edited
 * schedule with the entry in Schedules that has its id.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository;

namespace JALTEVIK.BusinessLogic.Archive
{
    public class ScheduleSettings : IScheduleSettings
    {
        private readonly ScheduleSettingsRepository _repository = new ScheduleSettingsRepository();
        private readonly Dictionary<long, ISchedule> _channelSchedules = new Dictionary<long, ISchedule>();

        public ScheduleSettings()
        {
            Schedules = new ObservableCollection<ISchedule>(_repository.LoadSchedules());
            foreach (var link in _repository.LoadChannelScheduleIds())
            {
                // First throws when a link names an id missing from the loaded schedules.
                _channelSchedules[link.Key] = Schedules.First(s => s.Id == link.Value);
            }
        }

        public ObservableCollection<ISchedule> Schedules { get; private set; }

        public IDictionary<long, ISchedule> ChannelSchedules
        {
            get { return _channelSchedules; }
        }

        public event EventHandler CopiedSchedulesChanged;

        public ISchedule GetScheduleByChannelId(long channelId)
        {
            ISchedule schedule;
            // Returns null when the channel has no schedule; there is no default fallback here.
            return _channelSchedules.TryGetValue(channelId, out schedule) ? schedule : null;
        }

        public void AddOrUpdate(long channelId, ISchedule schedule)
        {
            _channelSchedules[channelId] = schedule;
        }

        public bool CheckScheduleChanges(IEnumerable<ISchedule> schedules)
        {
            // Any stops at the first changed schedule; an empty sequence gives false.
            return schedules.Any(CheckScheduleChanges);
        }

        public bool CheckScheduleChanges(ISchedule schedule)
        {
            var stored = Schedules.FirstOrDefault(s => s.Id == schedule.Id) as Schedule;
            // Id 0 means never saved, so it counts as changed. So does an id missing from
            // Schedules, or a stored entry that is not a Schedule.
            return schedule.Id == 0 || stored == null || !stored.HasSameFields(schedule);
        }

        public IEnumerable<long> GetChannelsIdsForScheduleId(long scheduleId)
        {
            // Returns a list, so RemoveScheduleById can remove links while walking it.
            return _channelSchedules.Where(l => l.Value.Id == scheduleId).Select(l => l.Key).ToList();
        }

        public void RemoveScheduleById(long scheduleId)
        {
            var schedule = Schedules.FirstOrDefault(s => s.Id == scheduleId);
            if (schedule != null)
            {
                Schedules.Remove(schedule);
            }
            foreach (var channelId in GetChannelsIdsForScheduleId(scheduleId))
            {
                _channelSchedules.Remove(channelId);
            }
            // A schedule with id 0 exists only in memory, so there is nothing to remove from the
            // repository.
            if (scheduleId != 0)
            {
                _repository.Remove(scheduleId);
            }
        }

        public void RefreshCopiedSchedules()
        {
            var handler = CopiedSchedulesChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The object must be a Schedule; its Id is set to the value the repository returns.
        /// </summary>
        public void SaveSchedule(ISchedule schedule)
        {
            ((Schedule)schedule).Id = _repository.Save(schedule);
        }

        public void AddSchedule(ISchedule schedule)
        {
            // A copy: the screen edits its own object, and the change check compares the two.
            Schedules.Add((ISchedule)schedule.Clone());
        }
    }
}
