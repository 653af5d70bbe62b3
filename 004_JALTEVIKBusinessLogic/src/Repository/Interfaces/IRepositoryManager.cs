using System.Collections.Generic;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;

namespace JALTEVIK.BusinessLogic.Repository.Interfaces
{
    public interface ISystemLogSettingRepository
    {
        /// <summary>The stored settings, or defaults with IsCreated set when none are stored.</summary>
        ISystemLogSetting Load();
        void Save(ISystemLogSetting setting);
    }

    public interface ISessionLogSettingRepository
    {
        /// <summary>The stored settings, or defaults with IsCreated set when none are stored.</summary>
        ISessionLogSetting Load();
        void Save(ISessionLogSetting setting);
    }

    /// <summary>
    /// The default logins the perimeter tries on devices found by a search, in the order stored.
    /// </summary>
    public interface IPasswordsForAuthenticationRepository
    {
        IEnumerable<IPasswordsRecord> GetEntities();
        /// <summary>Stores a new record or writes back a stored one.</summary>
        void Update(IPasswordsRecord record);
    }

    public interface IDeviceRepository
    {
        /// <summary>Writes back the device's name, address and login.</summary>
        void Update(IDevice device);
    }

    public interface IChannelRepository
    {
        /// <summary>Writes back the channel's name and record stream type.</summary>
        void Update(IChannel channel);
    }

    public interface IScheduleSettingsRepository
    {
        /// <summary>Writes the schedule of each channel.</summary>
        void Update(IScheduleSettings settings);
    }

    public interface IArchiveSettingsRepository
    {
        void UpdateDefaultRecordFolder(long recordFolderId);
    }

    public interface IRecordFolderRepository
    {
        /// <summary>Writes back the folder's path and quota.</summary>
        void Update(IRecordFolder recordFolder);
    }

    public interface IRecordFileRepository
    {
        IEnumerable<IRecordFile> GetFilesByFolder(string folderPath);
        void Delete(IRecordFile recordFile);
        /// <summary>The path of every record file, by row id.</summary>
        Dictionary<long, string> GetPaths();
        void Delete(IEnumerable<long> ids);
    }

    public interface IAlarmWindowSettingsRepository
    {
        /// <summary>The stored settings, or null when none are stored.</summary>
        RuleService.IAlarmWindowSettings Load();
        /// <summary>Stores the settings; IsSavedOk tells whether that succeeded.</summary>
        void Save(RuleService.IAlarmWindowSettings settings);
    }

    /// <summary>
    /// The repositories the screens read and write through.
    /// </summary>
    public interface IRepositoryManager
    {
        ISystemLogSettingRepository SystemLogSettingRepository { get; }
        ISessionLogSettingRepository SessionLogSettingRepository { get; }
        IDeviceRepository DeviceRepository { get; }
        IChannelRepository ChannelRepository { get; }
        IScheduleSettingsRepository ScheduleSettingsRepository { get; }
        IArchiveSettingsRepository ArchiveSettingsRepository { get; }
        IRecordFolderRepository RecordFolderRepository { get; }
        IRecordFileRepository RecordFileRepository { get; }
        IAlarmWindowSettingsRepository AlarmWindowSettingsRepository { get; }
    }
}
