/*
 * Contract for the settings area, with one getter per settings page, each typed by its own
 * interface. The pages cover device adding, record modes, schedules, alarm rules, device
 * configuration, device archive playback, users, video and snapshot archives, system settings and
 * record file verification. There are no setters, so the set of pages is fixed by the
 * implementation.
 */
using JALTEVIK.ViewModels.Security.Interface;
using JALTEVIK.ViewModels.SystemTab.Interface;
using JALTEVIK.ViewModels.Archive.Interface;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic;
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.ViewModels.Archive;
using JALTEVIK.ViewModels.DeviceConfig;
using JALTEVIK.ViewModels.DeviceArchive;

namespace JALTEVIK.ViewModels
{
    public interface IAppSettingsViewModel : IViewModelBase
    {
        IAddDeviceViewModel AddDeviceViewModel { get; }
        IRecordModesViewModel RecordModesViewModel { get; }
        ISchedulesViewModel SchedulesViewModel { get; }
        IAlarmRuleSettingsVm AlarmRuleSettingsVm { get; }
        IDeviceConfigViewModel DeviceConfigViewModel { get; }
        IDeviceArchivePlayBackViewModel DeviceArchivePlayBackViewModel { get; }
        IUsersViewModel UsersViewModel { get; }
        IVideoArchiveViewModel VideoArchiveViewModel { get; }
        ISystemSettingsViewModel SystemSettingsViewModel { get; }
        ISnapshotArchiveViewModel SnapshotArchiveViewModel { get; }

        IRecordFilesVerifierViewModel RecordFilesVerifierViewModel { get; }
    }
}
