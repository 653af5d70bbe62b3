/*
 * Builds one instance of each repository when the manager is created and returns that same
 * instance on every property read, so every caller holding this manager shares one repository of
 * each kind.
 */
using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class RepositoryManager : IRepositoryManager
    {
        public RepositoryManager()
        {
            SystemLogSettingRepository = new SystemLogSettingRepository();
            SessionLogSettingRepository = new SessionLogSettingRepository();
            DeviceRepository = new DeviceRepository();
            ChannelRepository = new ChannelRepository();
            ScheduleSettingsRepository = new ScheduleSettingsRepository();
            ArchiveSettingsRepository = new ArchiveSettingsRepository();
            RecordFolderRepository = new RecordFolderRepository();
            RecordFileRepository = new RecordFileRepository();
            // This is the class in the RuleService namespace, which keeps the alarm window
            // settings in a single row of the settings table.
            AlarmWindowSettingsRepository = new RuleService.AlarmWindowSettingsRepository();
        }

        /// <summary>
        /// The setters are private, so the set of repositories is fixed at construction and cannot
        /// be replaced through the manager.
        /// </summary>
        public ISystemLogSettingRepository SystemLogSettingRepository { get; private set; }
        public ISessionLogSettingRepository SessionLogSettingRepository { get; private set; }
        public IDeviceRepository DeviceRepository { get; private set; }
        public IChannelRepository ChannelRepository { get; private set; }
        public IScheduleSettingsRepository ScheduleSettingsRepository { get; private set; }
        public IArchiveSettingsRepository ArchiveSettingsRepository { get; private set; }
        public IRecordFolderRepository RecordFolderRepository { get; private set; }
        public IRecordFileRepository RecordFileRepository { get; private set; }
        public IAlarmWindowSettingsRepository AlarmWindowSettingsRepository { get; private set; }
    }
}
