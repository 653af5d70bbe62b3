/*
 * Holds the settings of the system log and of the session log, both on SettingRecord's two flags.
 * IsCreated comes from the constructor, and IsEdited is raised by setEdited. The two interfaces
 * repeat IsCreated and setEdited so callers can read the flag and mark an edit through the
 * interface alone.
 */
using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// A settings record: IsCreated while it holds defaults that were never stored; a stored one
    /// is marked with setEdited before it is saved again.
    /// </summary>
    public abstract class SettingRecord
    {
        protected SettingRecord(bool isCreated)
        {
            IsCreated = isCreated;
        }

        public bool IsCreated { get; internal set; }
        public bool IsEdited { get; internal set; }

        /// <summary>
        /// Only sets the flag; nothing here clears it or stores the record.
        /// </summary>
        public void setEdited()
        {
            IsEdited = true;
        }
    }

    public interface ISystemLogSetting
    {
        bool IsCreated { get; }
        void setEdited();
        int KeepingDay { get; set; }
        int NumberRecords { get; set; }
    }

    public interface ISessionLogSetting
    {
        bool IsCreated { get; }
        void setEdited();
        int NumberRecords { get; set; }
        /// <summary>
        /// The constructor does not set this list, so it stays null until assigned.
        /// </summary>
        List<long> SelectedTypeIDCollection { get; set; }
    }

    public class SystemLogSetting : SettingRecord, ISystemLogSetting
    {
        public SystemLogSetting(bool isCreated) : base(isCreated)
        {
        }

        public int KeepingDay { get; set; }
        public int NumberRecords { get; set; }
    }

    public class SessionLogSetting : SettingRecord, ISessionLogSetting
    {
        public SessionLogSetting(bool isCreated) : base(isCreated)
        {
        }

        public int NumberRecords { get; set; }
        public List<long> SelectedTypeIDCollection { get; set; }
    }
}
