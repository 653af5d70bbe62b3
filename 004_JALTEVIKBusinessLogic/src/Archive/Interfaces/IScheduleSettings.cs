using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace JALTEVIK.BusinessLogic.Archive.Interfaces
{
    /// <summary>
    /// The stored schedules and the schedule of each channel (one a channel).
    /// </summary>
    public interface IScheduleSettings
    {
        ObservableCollection<ISchedule> Schedules { get; }
        /// <summary>Channel id to its schedule, as kept until the repository writes it.</summary>
        IDictionary<long, ISchedule> ChannelSchedules { get; }

        /// <summary>Raised by RefreshCopiedSchedules for those that hold copies of the schedules.</summary>
        event EventHandler CopiedSchedulesChanged;

        ISchedule GetScheduleByChannelId(long channelId);
        void AddOrUpdate(long channelId, ISchedule schedule);
        /// <summary>True when any of them differs from its stored counterpart or has none.</summary>
        bool CheckScheduleChanges(IEnumerable<ISchedule> schedules);
        bool CheckScheduleChanges(ISchedule schedule);
        IEnumerable<long> GetChannelsIdsForScheduleId(long scheduleId);
        void RemoveScheduleById(long scheduleId);
        void RefreshCopiedSchedules();
        /// <summary>Writes the schedule; a new one gets its id.</summary>
        void SaveSchedule(ISchedule schedule);
        /// <summary>Adds an unsaved schedule to Schedules.</summary>
        void AddSchedule(ISchedule schedule);
    }

    public interface IRecordPlanner
    {
        /// <summary>Rebuilds the plan of the day for the channels given, or for all.</summary>
        void InitializeDailySchedule(DateTime day, List<long> channelIds = null);
    }
}
