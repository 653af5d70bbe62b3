/*
 * Builds the designer's settings object: the constructor fills four of the eleven tab properties
 * with design instances and leaves the other seven null. Every property has a private setter, so
 * code outside the class cannot replace them after construction.
 */
using JALTEVIK.ViewModels.Archive;
using JALTEVIK.ViewModels.Archive.Interface;
using JALTEVIK.ViewModels.DeviceArchive;
using JALTEVIK.ViewModels.DeviceConfig;
using JALTEVIK.ViewModels.Security.Interface;
using JALTEVIK.ViewModels.SystemTab.Interface;

namespace JALTEVIK.ViewModels.DesignImpl
{
    /// <summary>
    /// Sample-data settings for the designer: the tabs that have a design view model show it, the
    /// others are empty.
    /// </summary>
    public class DesignAppSettingsViewModel : IAppSettingsViewModel
    {
        public DesignAppSettingsViewModel()
        {
            // Each design instance is created once per settings object, so the designer reads the
            // same instance every time it reads the property.
            SchedulesViewModel = new DesignSchedulesViewModel();
            AlarmRuleSettingsVm = new DesignAlarmRuleSettings();
            DeviceConfigViewModel = new DesignDeviceConfigViewModel();
            DeviceArchivePlayBackViewModel = new DesignDeviceArchivePlayBackViewModel();
        }

        /// <summary>
        /// AddDeviceViewModel, RecordModesViewModel, UsersViewModel, VideoArchiveViewModel,
        /// SystemSettingsViewModel, SnapshotArchiveViewModel and RecordFilesVerifierViewModel are
        /// never assigned, so a binding to any of them reads null.
        /// </summary>
        public IAddDeviceViewModel AddDeviceViewModel { get; private set; }
        public IRecordModesViewModel RecordModesViewModel { get; private set; }
        public ISchedulesViewModel SchedulesViewModel { get; private set; }
        public IAlarmRuleSettingsVm AlarmRuleSettingsVm { get; private set; }
        public IDeviceConfigViewModel DeviceConfigViewModel { get; private set; }
        public IDeviceArchivePlayBackViewModel DeviceArchivePlayBackViewModel { get; private set; }
        public IUsersViewModel UsersViewModel { get; private set; }
        public IVideoArchiveViewModel VideoArchiveViewModel { get; private set; }
        public ISystemSettingsViewModel SystemSettingsViewModel { get; private set; }
        public ISnapshotArchiveViewModel SnapshotArchiveViewModel { get; private set; }
        public IRecordFilesVerifierViewModel RecordFilesVerifierViewModel { get; private set; }
    }
}
