/*
 * Both classes keep the log settings as strings in the settings key/value table through
 * SettingsStore, reading and writing numbers with the invariant culture. Load fills any missing
 * key with its default and marks the record created when nothing is stored. Save writes only a
 * record that is created or edited and then clears both flags, so a second Save without changes
 * writes nothing.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class SystemLogSettingRepository : ISystemLogSettingRepository
    {
        public ISystemLogSetting Load()
        {
            var keepingDay = SettingsStore.Get(SettingsStore.SystemLogKeepingDay);
            var numberRecords = SettingsStore.Get(SettingsStore.SystemLogNumberRecords);
            // Only a missing keeping-day key marks the record created; each value falls back to
            // its own default (30 days, 1000 records) independently, so a stored record count is
            // still used when the keeping day is missing.
            return new SystemLogSetting(keepingDay == null)
            {
                KeepingDay = keepingDay == null ? 30 : int.Parse(keepingDay, CultureInfo.InvariantCulture),
                NumberRecords = numberRecords == null ? 1000 : int.Parse(numberRecords, CultureInfo.InvariantCulture)
            };
        }

        public void Save(ISystemLogSetting setting)
        {
            // The cast needs the concrete SystemLogSetting, such as the one Load returns, because
            // the created and edited flags are read and cleared on it.
            var record = (SystemLogSetting)setting;
            if (!record.IsCreated && !record.IsEdited)
                return;
            SettingsStore.Set(SettingsStore.SystemLogKeepingDay, setting.KeepingDay.ToString(CultureInfo.InvariantCulture));
            SettingsStore.Set(SettingsStore.SystemLogNumberRecords, setting.NumberRecords.ToString(CultureInfo.InvariantCulture));
            record.IsCreated = record.IsEdited = false;
        }
    }

    public class SessionLogSettingRepository : ISessionLogSettingRepository
    {
        public ISessionLogSetting Load()
        {
            var numberRecords = SettingsStore.Get(SettingsStore.SessionLogNumberRecords);
            var selectedTypes = SettingsStore.Get(SettingsStore.SessionLogSelectedTypes);
            // Only a missing record-count key marks this record created; a missing or empty type
            // list loads as an empty list.
            return new SessionLogSetting(numberRecords == null)
            {
                NumberRecords = numberRecords == null ? 1000 : int.Parse(numberRecords, CultureInfo.InvariantCulture),
                SelectedTypeIDCollection = string.IsNullOrEmpty(selectedTypes)
                    ? new List<long>()
                    : selectedTypes.Split(',').Select(id => long.Parse(id, CultureInfo.InvariantCulture)).ToList()
            };
        }

        public void Save(ISessionLogSetting setting)
        {
            var record = (SessionLogSetting)setting;
            if (!record.IsCreated && !record.IsEdited)
                return;
            SettingsStore.Set(SettingsStore.SessionLogNumberRecords, setting.NumberRecords.ToString(CultureInfo.InvariantCulture));
            // Type ids are joined with commas: ids 3 and 7 are stored as "3,7", and an empty list
            // is stored as an empty string, which Load reads back as an empty list.
            SettingsStore.Set(SettingsStore.SessionLogSelectedTypes, string.Join(",", setting.SelectedTypeIDCollection));
            record.IsCreated = record.IsEdited = false;
        }
    }
}
