/*
 * Defines alarm rules that each watch one source (a device's alarm input, a channel's motion
 * detector or an external client rule) and pass its alarm start and end events on through
 * AlarmEvent. Raise is the entry point. The subclass's IsSource decides whether the event belongs
 * to the rule, and IsActiveAt checks Status and Schedule for starts. A private flag lets an end
 * through only after a start was passed. ReactionWithRecord holds the per-channel reaction
 * settings that go with a rule.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.BusinessLogic.RuleService
{
    public enum RuleType
    {
        AlarmInput,
        MotionDetection,
        External
    }

    /// <summary>
    /// Состояние правила; значение = common_alarm_rule_status.id. Первая буква Сonditionally кириллическая, как у вызывающих.
    /// </summary>
    public enum RuleStatus
    {
        Enabled = 1,
        Disabled = 2,
        Сonditionally = 3
    }

    /// <summary>
    /// Настройки реакции на одном канале: вывод в тревожное окно, запись и её продление (сек).
    /// </summary>
    public class ChannelRecordSettings
    {
        public long Id { get; set; }
        public IChannel Channel { get; set; }
        public bool IsShowWindow { get; set; }
        public bool IsRecording { get; set; }
        public int Duration { get; set; }

        /// <summary>
        /// Shallow copy: the copy shares the same Channel object, while Id, the two flags and
        /// Duration are copied as values.
        /// </summary>
        public ChannelRecordSettings Copy()
        {
            return (ChannelRecordSettings)MemberwiseClone();
        }
    }

    /// <summary>
    /// An ordered list of per-channel settings. Adding does not check for duplicates. Removing
    /// drops the first entry that is the same object, since ChannelRecordSettings does not override
    /// Equals.
    /// </summary>
    public class ReactionWithRecord
    {
        private readonly List<ChannelRecordSettings> _channelRecordSettings = new List<ChannelRecordSettings>();

        /// <summary>
        /// Exposes the live list itself, so a caller holding this sequence sees later additions and
        /// removals.
        /// </summary>
        public IEnumerable<ChannelRecordSettings> ChannelRecordSettings
        {
            get { return _channelRecordSettings; }
        }

        public void AddRecordedChannel(ChannelRecordSettings channelRecordSettings)
        {
            _channelRecordSettings.Add(channelRecordSettings);
        }

        public void RemoveRecordedChannelSetting(ChannelRecordSettings channelRecordSettings)
        {
            _channelRecordSettings.Remove(channelRecordSettings);
        }
    }

    /// <summary>
    /// Правило тревоги с реакцией. Пока источник в тревоге, а состояние и расписание правила это
    /// допускают, правило поднимает AlarmEvent (начало и конец тревоги).
    /// </summary>
    public abstract class RecordeableRule
    {
        /// <summary>
        /// A new rule starts Disabled whatever its schedule. A null reaction is replaced by an
        /// empty one, and since the setter is private, ReactionWithRecord is never null.
        /// </summary>
        protected RecordeableRule(string name, bool isRegisterEvent, ReactionWithRecord reactionWithRecord)
        {
            Name = name;
            IsRegisterEvent = isRegisterEvent;
            ReactionWithRecord = reactionWithRecord ?? new ReactionWithRecord();
            Status = RuleStatus.Disabled;
        }

        public long Id { get; internal set; }
        public string Name { get; set; }
        public bool IsRegisterEvent { get; set; }
        public RuleStatus Status { get; set; }
        public ISchedule Schedule { get; set; }
        public ReactionWithRecord ReactionWithRecord { get; private set; }

        public event EventHandler<AlarmEventArgs> AlarmEvent;

        /// <summary>
        /// True between a passed start and the next passed end; it is kept per rule instance, so
        /// one rule tracks a single open alarm.
        /// </summary>
        private bool _isStartPassed;

        internal abstract bool IsSource(AlarmEventArgs e);

        /// <summary>
        /// Enabled is always active and Disabled never. Conditionally needs a schedule day for the
        /// time's weekday with an interval holding its time of day, start included and stop
        /// excluded. For example, an 08:00–18:00 interval admits 17:59:59 but not 18:00.
        /// </summary>
        internal bool IsActiveAt(DateTime time)
        {
            if (Status == RuleStatus.Enabled)
                return true;
            if (Status != RuleStatus.Сonditionally || Schedule == null)
                return false;
            var day = Schedule.GetDailyScheduleByDayOfWeek(time.DayOfWeek);
            return day != null && day.Intervals.Any(i => i.Start <= time.TimeOfDay && time.TimeOfDay < i.Stop);
        }

        /// <summary>
        /// Начало тревоги передаётся, если правило сейчас действует; конец - если передано её начало.
        /// </summary>
        internal bool Raise(AlarmEventArgs e)
        {
            // A start (IsActive true) passes when the rule is active at the event's own DateTime,
            // not the current time. An end passes only if the last passed event was a start.
            // Example: a start at 09:00 inside the schedule is raised and sets the flag; an end at
            // 19:00, outside the schedule, is still raised and clears it; a second end is dropped.
            if (!IsSource(e) || (e.IsActive ? !IsActiveAt(e.DateTime) : !_isStartPassed))
                return false;
            // Set only after the checks pass, so a filtered start leaves the flag as it was.
            _isStartPassed = e.IsActive;
            // Reads the delegate once so a handler removed between the null check and the call
            // cannot turn the call into a null invocation.
            var handler = AlarmEvent;
            if (handler != null)
                handler(this, e);
            // True means the event passed the filters, even when no handler is subscribed.
            return true;
        }
    }

    public class AlarmInputRule : RecordeableRule
    {
        public AlarmInputRule(string name, bool isRegisterEvent, IDevice device, int alarmInputNumber, ReactionWithRecord reactionWithRecord)
            : base(name, isRegisterEvent, reactionWithRecord)
        {
            Device = device;
            AlarmInputNumber = alarmInputNumber;
        }

        public IDevice Device { get; private set; }
        public int AlarmInputNumber { get; set; }

        public static string ToName(IDevice device, int alarmInputNumber)
        {
            return string.Format("{0}: тревожный вход {1}", device.Name, alarmInputNumber);
        }

        /// <summary>
        /// Matches only the same device object (interface references compare by identity) with the
        /// same input number; any other event type is not this rule's source.
        /// </summary>
        internal override bool IsSource(AlarmEventArgs e)
        {
            var args = e as DeviceAlarmInputEventArgs;
            return args != null && args.Device == Device && args.AlarmInputNumber == AlarmInputNumber;
        }
    }

    public class MotionDetectionRule : RecordeableRule
    {
        public MotionDetectionRule(string name, bool isRegisterEvent, IChannel channel, ReactionWithRecord reactionWithRecord)
            : base(name, isRegisterEvent, reactionWithRecord)
        {
            Channel = channel;
        }

        public IChannel Channel { get; private set; }

        public static string ToName(IChannel channel)
        {
            return string.Format("{0}: детектор движения", channel.Name);
        }

        internal override bool IsSource(AlarmEventArgs e)
        {
            // Any ChannelAlarmEventArgs for this exact channel object matches; no detector number
            // or zone is checked.
            var args = e as ChannelAlarmEventArgs;
            return args != null && args.Channel == Channel;
        }
    }

    public class AlarmExternalRule : RecordeableRule
    {
        public AlarmExternalRule(string name, bool isRegisterEvent, Guid guid, Guid userGuid, ReactionWithRecord reactionWithRecord)
            : base(name, isRegisterEvent, reactionWithRecord)
        {
            Guid = guid;
            UserGuid = userGuid;
        }

        public Guid Guid { get; private set; }
        public Guid UserGuid { get; private set; }

        public static string ToName(string clientName)
        {
            return string.Format("{0}: внешнее событие", clientName);
        }

        internal override bool IsSource(AlarmEventArgs e)
        {
            // Only the rule Guid is compared; UserGuid plays no part in matching.
            var args = e as ExternalClientAlarmEventArgs;
            return args != null && args.AlarmRuleGuid == Guid;
        }
    }
}
