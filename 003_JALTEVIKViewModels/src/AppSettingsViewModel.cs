/*
 * Holds the settings-area child view models supplied by its constructor and exposes each one
 * through a read-only property, so a single object can serve as the data context for every
 * settings panel. It does no work of its own and keeps no state beyond these references. Each
 * reference is assigned once during construction and returned unchanged by its getter, so callers
 * see the same instance that was passed in.
 */
using System.Windows;

using Microsoft.Win32;
using System.Windows.Forms;


using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.Archive;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// Implements IAppSettingsViewModel and IViewModelBase on top of the DevExpress ViewModelBase.
    /// None of its properties raise change notifications, which matters little because their values
    /// never change after construction.
    /// </summary>
    public class AppSettingsViewModel : ViewModelBase, IAppSettingsViewModel, IViewModelBase
    {
        /// <summary>
        /// Every field is readonly, so the set of child view models is fixed for the lifetime of
        /// this object, and swapping one means building a new instance.
        /// </summary>
        private readonly JALTEVIK.ViewModels.Security.Interface.IUsersViewModel _usersViewModel;
        private readonly IRecordModesViewModel _recordModesViewModel;
        private readonly IAlarmRuleSettingsVm _alarmRuleSettingsVm;
        private readonly IAddDeviceViewModel _addDeviceViewModel;
		private readonly ISchedulesViewModel _schedulesViewModel;
        private readonly JALTEVIK.ViewModels.DeviceConfig.IDeviceConfigViewModel _deviceConfigViewModel;
        private readonly JALTEVIK.ViewModels.Archive.Interface.IVideoArchiveViewModel _videoArchiveViewModel;
        private readonly JALTEVIK.ViewModels.DeviceArchive.IDeviceArchivePlayBackViewModel _deviceArchivePlayBackViewModel;
        private readonly JALTEVIK.ViewModels.SystemTab.Interface.ISystemSettingsViewModel _systemSettingsViewModel;
        private readonly JALTEVIK.ViewModels.Archive.Interface.ISnapshotArchiveViewModel _snapshotArchiveViewModel;
        private readonly IRecordFilesVerifierViewModel _recordFilesVerifierViewModel;

        /// <summary>
        /// The parameter order differs from both the field order and the property order, so a
        /// caller passing arguments by position must follow this signature exactly. No argument is
        /// checked: a null passed here is stored and later returned as null by the matching
        /// property.
        /// </summary>
        public AppSettingsViewModel(IAlarmRuleSettingsVm alarmRuleSettingsVm,
                                    JALTEVIK.ViewModels.Security.Interface.IUsersViewModel usersViewModel,
                                    IAddDeviceViewModel addDeviceViewModel,
									ISchedulesViewModel schedulesViewModel,
                                    IRecordModesViewModel recordModesViewModel,
                                    JALTEVIK.ViewModels.DeviceConfig.IDeviceConfigViewModel deviceConfigViewModel,
            JALTEVIK.ViewModels.Archive.Interface.IVideoArchiveViewModel videoArchiveViewModel,
            JALTEVIK.ViewModels.DeviceArchive.IDeviceArchivePlayBackViewModel deviceArchivePlayBackViewModel,
            JALTEVIK.ViewModels.SystemTab.Interface.ISystemSettingsViewModel systemSettingsViewModel,
                                    JALTEVIK.ViewModels.Archive.Interface.ISnapshotArchiveViewModel snapshotArchiveViewModel,
                                    IRecordFilesVerifierViewModel recordFilesVerifierViewModel)
        {
            _alarmRuleSettingsVm = alarmRuleSettingsVm;
            _usersViewModel = usersViewModel;
            _addDeviceViewModel = addDeviceViewModel;
			_schedulesViewModel = schedulesViewModel;
            _recordModesViewModel = recordModesViewModel;
            _deviceConfigViewModel = deviceConfigViewModel;
            _videoArchiveViewModel = videoArchiveViewModel;
            _deviceArchivePlayBackViewModel = deviceArchivePlayBackViewModel;
            _systemSettingsViewModel = systemSettingsViewModel;
            _snapshotArchiveViewModel = snapshotArchiveViewModel;
            _recordFilesVerifierViewModel = recordFilesVerifierViewModel;
        }

        /// <summary>
        /// Each getter returns its field directly, so two reads give the same object, and any state
        /// held in that child view model is shared with every other holder of the reference.
        /// </summary>
        public IAddDeviceViewModel AddDeviceViewModel
        {
            get { return _addDeviceViewModel; }
        }

        public IAlarmRuleSettingsVm AlarmRuleSettingsVm
        {
            get { return _alarmRuleSettingsVm; }
        }

        public IRecordModesViewModel RecordModesViewModel
        {
            get { return _recordModesViewModel; }
        }

		public ISchedulesViewModel SchedulesViewModel
		{
			get { return _schedulesViewModel; }
		}

        public JALTEVIK.ViewModels.DeviceConfig.IDeviceConfigViewModel DeviceConfigViewModel
        {
            get { return _deviceConfigViewModel; }
        }

        public JALTEVIK.ViewModels.DeviceArchive.IDeviceArchivePlayBackViewModel DeviceArchivePlayBackViewModel
        {
            get { return _deviceArchivePlayBackViewModel; }
        }

        public JALTEVIK.ViewModels.Security.Interface.IUsersViewModel UsersViewModel
        {
            get { return _usersViewModel; }
        }

        public JALTEVIK.ViewModels.Archive.Interface.IVideoArchiveViewModel VideoArchiveViewModel
        {
            get { return _videoArchiveViewModel; }
        }

        public JALTEVIK.ViewModels.SystemTab.Interface.ISystemSettingsViewModel SystemSettingsViewModel
        {
            get { return _systemSettingsViewModel; }
        }

        public JALTEVIK.ViewModels.Archive.Interface.ISnapshotArchiveViewModel SnapshotArchiveViewModel
        {
            get { return _snapshotArchiveViewModel; }
        }

        public IRecordFilesVerifierViewModel RecordFilesVerifierViewModel
        {
            get { return _recordFilesVerifierViewModel; }
        }
    }
}
