/*
 * Holds the alarm window settings and stores them as one semicolon-separated string under the
 * AlarmWindowSettings key of the settings table. Load splits the string back into four fields and
 * returns null when no string is stored, so a caller wanting defaults must create a new
 * AlarmWindowSettings. Save always writes, clears the created and edited flags and reports success
 * through IsSavedOk.
 */
using System;
using System.Globalization;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Поведение тревожного окна при новом событии: показать сразу, показать через SecondOnNewEvents
    /// секунд (свернув до этого), не показывать (держать свёрнутым).
    /// </summary>
    public enum AlarmWindowStatusOnNewEvents
    {
        /// <summary>
        /// Members of both enums are stored by name, so renaming one makes an already stored row
        /// fail to parse in Load, while reordering them does not.
        /// </summary>
        ShowNewEvent,
        MessageFromAllOperator,
        NotShowNewEvent
    }

    /// <summary>
    /// Поведение тревожного окна по окончании событий: оставить, свернуть или закрыть через SecondFinishEvents секунд.
    /// </summary>
    public enum AlarmWindowStatusFinishEvents
    {
        Show,
        Minimize,
        Close
    }
}

namespace JALTEVIK.BusinessLogic.RuleService
{
    public interface IAlarmWindowSettings
    {
        AlarmWindowStatusFinishEvents StatusFinishEvents { get; set; }
        AlarmWindowStatusOnNewEvents StatusOnNewEvents { get; set; }
        long SecondFinishEvents { get; set; }
        long SecondOnNewEvents { get; set; }
        bool IsCreated { get; }
        bool IsSavedOk { get; }
        void setCreated();
        void setEdited();
    }

    public class AlarmWindowSettings : SettingRecord, IAlarmWindowSettings
    {
        /// <summary>
        /// StatusFinishEvents is not set here and so starts at its first member, Show.
        /// </summary>
        public AlarmWindowSettings() : base(false)
        {
            StatusOnNewEvents = AlarmWindowStatusOnNewEvents.MessageFromAllOperator;
            SecondOnNewEvents = 10;
            SecondFinishEvents = 10;
        }

        public AlarmWindowStatusFinishEvents StatusFinishEvents { get; set; }
        public AlarmWindowStatusOnNewEvents StatusOnNewEvents { get; set; }
        public long SecondFinishEvents { get; set; }
        public long SecondOnNewEvents { get; set; }
        public bool IsSavedOk { get; internal set; }

        public void setCreated()
        {
            IsCreated = true;
        }
    }

    /// <summary>
    /// Хранит настройки тревожного окна одной строкой таблицы settings.
    /// </summary>
    public class AlarmWindowSettingsRepository : IAlarmWindowSettingsRepository
    {
        public IAlarmWindowSettings Load()
        {
            var value = SettingsStore.Get(SettingsStore.AlarmWindowSettings);
            if (value == null)
                return null;
            // Fields are read by position: the string "MessageFromAllOperator;10;Show;10" gives
            // the new-event status, its seconds, the finish status and its seconds, in the same
            // order Save joins them.
            var fields = value.Split(';');
            return new AlarmWindowSettings
            {
                StatusOnNewEvents = (AlarmWindowStatusOnNewEvents)Enum.Parse(typeof(AlarmWindowStatusOnNewEvents), fields[0]),
                SecondOnNewEvents = long.Parse(fields[1], CultureInfo.InvariantCulture),
                StatusFinishEvents = (AlarmWindowStatusFinishEvents)Enum.Parse(typeof(AlarmWindowStatusFinishEvents), fields[2]),
                SecondFinishEvents = long.Parse(fields[3], CultureInfo.InvariantCulture)
            };
        }

        public void Save(IAlarmWindowSettings settings)
        {
            var record = (AlarmWindowSettings)settings;
            // The flag is cleared before the write, so if the write throws, it stays false and the
            // flags below keep their values.
            record.IsSavedOk = false;
            // The enum values are joined by their names, which is what Enum.Parse in Load expects.
            SettingsStore.Set(SettingsStore.AlarmWindowSettings, string.Join(";", settings.StatusOnNewEvents,
                settings.SecondOnNewEvents.ToString(CultureInfo.InvariantCulture), settings.StatusFinishEvents,
                settings.SecondFinishEvents.ToString(CultureInfo.InvariantCulture)));
            record.IsCreated = record.IsEdited = false;
            record.IsSavedOk = true;
        }
    }
}
