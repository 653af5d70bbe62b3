/*
 * Builds and edits the video archive settings screen: one view model per record folder, each
 * holding the channel view models whose recordings go to that folder. It also tracks the free
 * space of each drive letter. The constructor groups the channels by folder, then keeps them
 * current from record-service and device add/remove events. Edits stay in the view models until
 * ApplyVideoArchiveSettings or SaveRecordFolder writes them to the archive settings and
 * repositories. Quota changes go through ReserveArchiveSpace, which either reserves the new size
 * or rolls the quota back and returns the space to that drive's free-space figure.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Helpers;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{
    public class VideoArchiveViewModel : ViewModelBase, IVideoArchiveViewModel
    {
        #region Fields

        private readonly IArchiveSettings _archiveSettings;
        private readonly IRepositoryManager _repositoryManager;
        private readonly IRecordService _recordService;
        private readonly IArchiveReserver _archiveReserver;
        private readonly ISystemLog _systemLog;

        private bool _isParallelRecord;
        private IRecordFolderViewModel _defaultRecordFolderViewModel;
        private DelegateCommand _applyVideoArchiveSettingsCommand;
        private DelegateCommand _refreshRecordFoldersInfoCommand;
        private bool _settingsChanged;

        /// <summary>
        /// Keyed by drive letter, the first character of a folder path. Folders on the same drive
        /// share one DriveSpace instance, so a change to FreeSpace made for one folder is seen by
        /// every folder on that drive.
        /// </summary>
        private readonly Dictionary<string, DriveSpace> _drivesSpaces = new Dictionary<string, DriveSpace>();
        private readonly ObservableCollection<IRecordFolderViewModel> _recordFoldersViewModels = new ObservableCollection<IRecordFolderViewModel>();

        #endregion

        #region Constructors

        public VideoArchiveViewModel(IArchiveSettings archiveSettings,
            ISystemPerimeter systemPerimeter,
            IRepositoryManager repositoryManager,
            IRecordService recordService,
            IArchiveReserver archiveReserver,
            ISystemLog systemLog)
        {
            _archiveSettings = archiveSettings;
            _repositoryManager = repositoryManager;
            _recordService = recordService;
            _archiveReserver = archiveReserver;
            _systemLog = systemLog;
            
            _recordService.ChannelRecordStatusChanged += RecordServiceChannelRecordStatusChanged;

            // One folder view model per configured folder. Only the first folder met on each drive
            // measures that drive's free space; later folders on the drive reuse the same entry.
            foreach (IRecordFolder recordFolder in archiveSettings.RecordFolders)
            {
                string driveLetter = GetDriveLetter(recordFolder.Path);
                if (!_drivesSpaces.ContainsKey(driveLetter))
                {
                    _drivesSpaces.Add(driveLetter, new DriveSpace { FreeSpace = DriveHelper.GetFreeSpaceOnDrive(recordFolder.Path) });
                }

                _recordFoldersViewModels.Add(new RecordFolderViewModel(this, recordFolder, _drivesSpaces[driveLetter]));
            }

            // First throws if the saved default folder is not among RecordFolders, so the settings
            // must always contain their own default folder.
            DefaultRecordFolderViewModel = RecordFoldersViewModels
                .First(rf => rf.RecordFolderModel.Id == archiveSettings.DefaultRecordFolder.Id);

            foreach (IDevice device in systemPerimeter.DeviceCollection)
            {
                foreach (IChannel channel in device.Channels)
                {
                    long channelId = channel.Id;
                    // Each channel is placed in the folder the settings map it to, found by
                    // reference. If no folder view model wraps that exact folder object, First
                    // throws.
                    IRecordFolder recordFolder = archiveSettings.GetRecordFolder(channelId);
                    IRecordFolderViewModel rfvm = RecordFoldersViewModels
                        .First(rf => ReferenceEquals(rf.RecordFolderModel, recordFolder));

                    rfvm.ChannelViewModels.Add(new ChannelViewModel(systemPerimeter.GetChannelById(channelId, false), repositoryManager, _systemLog));
                    // Clears the change flag after the startup fill, so loading the channels does
                    // not make CanApplyVideoArchiveSettingsCommand enable Apply.
                    rfvm.RecordFolderIsChanged = false;
                }
            }

            systemPerimeter.AddCompletedEvent += SystemPerimeterOnAddCompletedEvent;
            systemPerimeter.DeviceRemovalStarted += SystemPerimeterOnDeviceRemovalStarted;

            // Initial status comes from asking the record service about each channel; later
            // changes arrive through RecordServiceChannelRecordStatusChanged.
            UpdateRecordStatus();
        }

        private void RecordServiceChannelRecordStatusChanged(object sender, ChannelRecordStatusChangedEventArgs e)
        {
            UpdateRecordStatus(e.ChannelId, e.IsRecorded);
        }

        /// <summary>
        /// Counts distinct device names and the channels whose status text equals
        /// Resources.Recording, then writes both to the given folder. For example, two channels of
        /// device "A" and one of "B", with one of them recording, gives DevicesCount "2" and
        /// RecordedChannelsCount 1.
        /// </summary>
        public void CountRecordedChannelsDevices(IEnumerable<ChannelViewModel> channelsViewModel, RecordFolderViewModel currentRecFolder)
        {
            ArrayList recCameras = new ArrayList();
            var devices = new HashSet<string>();
            foreach (ChannelViewModel channelViewModel in channelsViewModel)
            {
                devices.Add(channelViewModel.ChannelModel.CoupledDevice.Name);
                if (channelViewModel.IsRecordedStatus != null && channelViewModel.IsRecordedStatus.Equals(Resources.Recording))
                {
                    recCameras.Add(channelViewModel.IsRecordedStatus);
                }
            }
            currentRecFolder.DevicesCount = devices.Count.ToString();
            currentRecFolder.RecordedChannelsCount = recCameras.Count;
        }

        private void UpdateRecordStatus()
        {            
            foreach (var recordFolderViewModel in RecordFoldersViewModels)
            {
                foreach (var channelViewModel in recordFolderViewModel.ChannelViewModels)
                {
                    SetRecordStatus(_recordService.IsRecording(channelViewModel.ChannelModel.Id), channelViewModel);
                }
            }
        }

        /// <summary>
        /// Sets the status of every view model of the given channel, then recounts the recording
        /// channels of every folder, not just the one that holds the channel. The recount reads the
        /// status strings, so it includes the status set just above.
        /// </summary>
        private void UpdateRecordStatus(long channelId, bool isRecorded)
        {
            foreach (var recordFolderViewModel in RecordFoldersViewModels)
            {
                var activeChannels = new ArrayList();
                foreach (var channelViewModel in recordFolderViewModel.ChannelViewModels)
                {
                    if (channelViewModel.ChannelModel.Id == channelId)
                    {
                        SetRecordStatus(isRecorded, channelViewModel);
                    }
                    if (channelViewModel.IsRecordedStatus.Equals(Resources.Recording))
                    {
                        activeChannels.Add(channelViewModel);
                    }                    
                }
                recordFolderViewModel.RecordedChannelsCount = activeChannels.Count;
            }
        }

        private static void SetRecordStatus(bool isRecorded, IChannelViewModel channelViewModel)
        {            
            channelViewModel.IsRecordedStatus = isRecorded ? Resources.Recording : Resources.NotRecording;            
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Removes the view models of the removed device's channels from whichever folder holds
        /// them, matching channels by reference. Channels found in no folder are skipped.
        /// </summary>
        private void SystemPerimeterOnDeviceRemovalStarted(object sender, DeviceRemovalEventArgs deviceRemovalEventArgs)
        {
            IDevice device = deviceRemovalEventArgs.Device;
            if (device == null)
            {
                return;
            }
            foreach (IChannel channel in device.Channels)
            {
                IRecordFolderViewModel currentRecFolder = RecordFoldersViewModels
                    .FirstOrDefault(rf => rf.ChannelViewModels.FirstOrDefault(cvm => cvm.ChannelModel == channel) != null);
                if (currentRecFolder != null)
                {
                    IChannelViewModel channelViewModel = currentRecFolder.ChannelViewModels
                        .FirstOrDefault(cvm => cvm.ChannelModel == channel);
                    if (channelViewModel != null)
                    {
                        currentRecFolder.ChannelViewModels.Remove(channelViewModel);
                    }
                }
                
            }
        }

        private void SystemPerimeterOnAddCompletedEvent(object sender, AddCompletedEventEventArgs addCompletedEventEventArgs)
        {
            // Failed adds are ignored. New channels always go to the folder that the saved
            // settings name as default, not to the folder chosen in the UI.
            if (!addCompletedEventEventArgs.Sucessful)
            {
                return;
            }
            IDevice device = addCompletedEventEventArgs.Device;
            // CheckBeginInvokeOnUI runs the block at once when already on the UI thread and
            // otherwise queues it there, so the observable collections are only changed on the UI
            // thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    foreach (IChannel channel in device.Channels)
                    {
                        IRecordFolderViewModel recordFolderViewModel = RecordFoldersViewModels
                        .FirstOrDefault(rf => rf.RecordFolderModel == _archiveSettings.DefaultRecordFolder);
                        if (recordFolderViewModel == null)
                        {
                            continue;
                        }
                        var newChannelViewModel = new ChannelViewModel(channel, _repositoryManager, _systemLog);
                        recordFolderViewModel.ChannelViewModels.Add(newChannelViewModel);
                        // A new channel gets its recording status at once. Folder recording counts
                        // are only recalculated on the next status change event.
                        SetRecordStatus(_recordService.IsRecording(newChannelViewModel.ChannelModel.Id), newChannelViewModel);                                                
                    }
                });
        }

        #endregion

        #region Public properties

        public IArchiveSettings ArchiveSettingsModel
        {
            get { return _archiveSettings; }
        }

        public ObservableCollection<IRecordFolderViewModel> RecordFoldersViewModels
        {
            get { return _recordFoldersViewModels; }
        }

        public bool IsParallelRecord
        {
            get { return _isParallelRecord; }
            set
            {
                _isParallelRecord = value;

                RaisePropertyChanged("IsParallelRecord");
            }
        }

        public IRecordFolderViewModel DefaultRecordFolderViewModel
        {
            get { return _defaultRecordFolderViewModel; }
            set
            {
                // Null and unchanged values are ignored without a notification, so a default
                // folder stays selected at all times once one is set.
                if (value == null || value == _defaultRecordFolderViewModel)
                {
                    return;
                }

                _defaultRecordFolderViewModel = value;

                RaisePropertyChanged("DefaultRecordFolderViewModel");
            }
        }

        /// <summary>
        /// Exposes the same dictionary instance that the folder view models and the quota logic
        /// update, not a copy.
        /// </summary>
        public Dictionary<string, DriveSpace> DrivesSpaces
        {
            get { return _drivesSpaces; }
        } 

        public DelegateCommand ApplyVideoArchiveSettingsCommand
        {
            get
            {
                // Created lazily on first read. Whether it can run is decided by
                // CanApplyVideoArchiveSettingsCommand.
                return _applyVideoArchiveSettingsCommand ??
                       (_applyVideoArchiveSettingsCommand = new DelegateCommand(ApplyVideoArchiveSettings,
                                                                                CanApplyVideoArchiveSettingsCommand));
            }
        }       

        public DelegateCommand RefreshRecordFoldersInfoCommand
        {
            get
            {
                return _refreshRecordFoldersInfoCommand ??
                       (_refreshRecordFoldersInfoCommand = new DelegateCommand(RefreshRecordFoldersInfo));
            }
        }

        public bool SettingsChanged
        {
            get { return _settingsChanged; }
            set
            {
                _settingsChanged = value;
                RaisePropertyChanged("SettingsChanged");
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Asks the record service live for each channel instead of reading the cached status
        /// strings. A folder with no channels is never recording.
        /// </summary>
        public bool IsFolderRecording(IRecordFolderViewModel recordFolderViewModel)
        {
            return recordFolderViewModel.ChannelViewModels.Any(
                channelViewModel => _recordService.IsRecording(channelViewModel.ChannelModel.Id));
        }

        /// <summary>
        /// Deletes in this order: the record-file rows for the path, moving the channels to the
        /// default folder, removing the folder from settings, removing the view model, cleaning up
        /// the correspondence, and then freeing disk space. At least one other folder must exist
        /// whenever the default has to change, because First throws otherwise.
        /// </summary>
        public void DeleteRecordFolder(IRecordFolderViewModel recordFolderViewModel, bool deleteOnDrive = false)
        {
            //удалить файлы информации о записях из БД
            string recordFolderPath = recordFolderViewModel.RecordFolderModel.Path;
            IEnumerable<IRecordFile> recordFiles = _repositoryManager.RecordFileRepository.GetFilesByFolder(recordFolderPath);
            foreach (IRecordFile recFile in recordFiles)
            {
                _repositoryManager.RecordFileRepository.Delete(recFile);
            }

            // перемещаем каналы на архив по умолчанию
            IRecordFolderViewModel defaultVm = RecordFoldersViewModels
                .First(rf => rf.RecordFolderModel == _archiveSettings.DefaultRecordFolder); // текущий VM архива по умолчанию
            // Two meanings of default are handled here. defaultVm wraps the folder saved as
            // default in the settings, while DefaultRecordFolderViewModel is the folder currently
            // selected in the UI. The two can differ until Apply.
            if (DefaultRecordFolderViewModel == recordFolderViewModel) // если работаем с архивом по умолчанию
            {
                if (DefaultRecordFolderViewModel == defaultVm) //  если удаляем архив по умолчанию
                {
                    DefaultRecordFolderViewModel = RecordFoldersViewModels.First(rfvm => rfvm != DefaultRecordFolderViewModel); // меняем архив по умолчанию
                    _archiveSettings.DefaultRecordFolder = _defaultRecordFolderViewModel.RecordFolderModel;
                    _repositoryManager.ArchiveSettingsRepository.UpdateDefaultRecordFolder(_archiveSettings.DefaultRecordFolder.Id);
                }else
                    DefaultRecordFolderViewModel = RecordFoldersViewModels.First(rfvm => rfvm != DefaultRecordFolderViewModel);
            }else if (defaultVm == recordFolderViewModel) // если удаляем архив по умолчанию
            {
                // The saved default is being deleted but another folder is selected, so the
                // selection becomes the saved default.
                _archiveSettings.DefaultRecordFolder = _defaultRecordFolderViewModel.RecordFolderModel;
                _repositoryManager.ArchiveSettingsRepository.UpdateDefaultRecordFolder(_archiveSettings.DefaultRecordFolder.Id);
            }
                

            // Runs after the default has been reassigned, so the channels go to a folder that
            // survives and not back into the one being deleted.
            foreach (IChannelViewModel channelViewModel in recordFolderViewModel.ChannelViewModels)
            {
                _defaultRecordFolderViewModel.ChannelViewModels.Add(channelViewModel);
                _archiveSettings.AddOrUpdateRecordFolder(channelViewModel.ChannelModel.Id, _defaultRecordFolderViewModel.RecordFolderModel);
                // The moved channels are written straight into the settings, so the receiving
                // folder is not left marked as having unsaved changes.
                _defaultRecordFolderViewModel.RecordFolderIsChanged = false;
            }

            //если новый - удаляем только из вью модели
            if (!recordFolderViewModel.IsNew)
            {
                //удалить дериктоию из БД
                _archiveSettings.RemoveRecordFolder(recordFolderViewModel.RecordFolderModel);
            }

            // Looked up by reference in the collection; the result is the same object that was
            // passed in.
            IRecordFolderViewModel removedVm = RecordFoldersViewModels.First(rfvm => rfvm == recordFolderViewModel); // current VM архива, который удаляем
            RecordFoldersViewModels.Remove(removedVm);
            
            // чистим категорию по умолчанию
            _archiveSettings.UpdateChannelRecordFolderCorrespondence();

            string driveLetter = GetDriveLetter(recordFolderPath);

            //проверка удаления файла-заглушки
            string dummyFileName = recordFolderPath + "\\\\dummy";
            if (File.Exists(dummyFileName))
            {
                // The size is read before the delete and then credited to the drive's shared
                // free-space entry.
                long dummySize = (new FileInfo(dummyFileName).Length);

                File.Delete(dummyFileName);                

                _drivesSpaces[driveLetter].FreeSpace += dummySize;
            }
            
            //удалить папку с диска
            if (deleteOnDrive && Directory.Exists(recordFolderPath))
            {
                // The folder size is measured before deleting, because it cannot be measured
                // afterwards. It is then added back to the drive's free space.
                long folderSize = (DriveHelper.FolderSize(recordFolderPath));

                DriveHelper.DeleteDirectory(recordFolderPath);

                _drivesSpaces[driveLetter].FreeSpace += folderSize;
            }
            // A folder that was never saved was never logged as created, so its deletion is not
            // logged either.
            if (!recordFolderViewModel.IsNew)
            {
                _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.RecordFolderDeleted,
                    AccountHelper.CurrentUserIdentityName, new []
                        {recordFolderViewModel.Path, recordFolderViewModel.ArchiveSpaceInGb.ToString()});
            }            
        }

        /// <summary>
        /// Hands the folder straight to the archive reserver, with no quota or free-space checks.
        /// </summary>
        public void Reserve(IRecordFolder recordFolder)
        {
            _archiveReserver.Reserve(recordFolder);
        }

        public void RefreshRecordFoldersInfo()
        {
            // The disk's free space, less what the unsaved quota increases on it take.
            foreach (var drive in RecordFoldersViewModels.GroupBy(rf => GetDriveLetter(rf.Path)))
            {
                // For example, suppose drive D reports 100 GB free and holds two folders: one with
                // a quota raised from 50 to 60 and one left at 40. The result is 100 - (10 + 0) =
                // 90 GB. A lowered quota gives a negative term, which adds space back.
                _drivesSpaces[drive.Key].FreeSpace = DriveHelper.GetFreeSpaceOnDrive(drive.First().Path)
                    - drive.Sum(rf => rf.ArchiveSpace - rf.RecordFolderModel.MaxSize);
            }
            foreach (IRecordFolderViewModel recordFolderViewModel in RecordFoldersViewModels)
            {
                // Lets each folder view model re-read its values, including those that depend on
                // the shared drive space.
                recordFolderViewModel.RaiseFieldsPropertyChanged();
            }
        }

        /// <summary>
        /// Deletes only the dummy files of folders not yet saved. Their view models stay in the
        /// collection.
        /// </summary>
        public void CleanNewFolders()
        {
            IEnumerable<IRecordFolderViewModel> folders = RecordFoldersViewModels.Where(rf => rf.IsNew);
            foreach (IRecordFolderViewModel folder in folders)
            {
                string dummyFileName = folder.Path + "\\" + Resources.DummyFileName;
                if (File.Exists(dummyFileName))
                {
                    File.Delete(dummyFileName);
                }
            }
        }

        #endregion

        #region Помощники команд

        private bool CanApplyVideoArchiveSettingsCommand()
        {
            // Apply is enabled when any folder has unsaved edits or when the selected default
            // differs from the saved one. The ids are compared, not the objects.
            return RecordFoldersViewModels.Any(x => x.RecordFolderIsChanged) ||
                _archiveSettings.DefaultRecordFolder.Id != DefaultRecordFolderViewModel.RecordFolderModel.Id;
        }

        /// <summary>
        /// Quota changes are applied only to folders with no channel recording. Every folder is
        /// still written to the repository and gets its channel mappings refreshed. Free space is
        /// refreshed before the saved default is updated.
        /// </summary>
        private void ApplyVideoArchiveSettings()
        {
            foreach (IRecordFolderViewModel recordFolderViewModel in RecordFoldersViewModels)
            {
                IRecordFolder recordFolderModel = recordFolderViewModel.RecordFolderModel;
                if (!IsFolderRecording(recordFolderViewModel))
                {
                    // A quota below or above the saved maximum is logged and reserved again.
                    if (recordFolderViewModel.ArchiveSpace < recordFolderModel.MaxSize)
                    {
                        // Logging comes before the reserve, because ReserveArchiveSpace may
                        // overwrite MaxSize and the log needs the old quota.
                        AddEditQuotaSystemLogMessage(recordFolderViewModel);
                        ReserveArchiveSpace(recordFolderViewModel);
                    }
                    if (recordFolderViewModel.ArchiveSpace > recordFolderModel.MaxSize)
                    {
                        AddEditQuotaSystemLogMessage(recordFolderViewModel);
                        ReserveArchiveSpace(recordFolderViewModel);
                    }
                }

                _repositoryManager.RecordFolderRepository.Update(recordFolderModel);
                foreach (IChannelViewModel channelViewModel in recordFolderViewModel.ChannelViewModels)
                {
                    _archiveSettings.AddOrUpdateRecordFolder(channelViewModel.ChannelModel.Id, recordFolderModel);
                }
                recordFolderViewModel.RecordFolderIsChanged = false;
            }
            RefreshRecordFoldersInfo();
            _archiveSettings.UpdateChannelRecordFolderCorrespondence();

            // Compared by reference. When they differ, the selection becomes the saved default and
            // is persisted by id.
            if (DefaultRecordFolderViewModel.RecordFolderModel != _archiveSettings.DefaultRecordFolder)
            {
                _archiveSettings.DefaultRecordFolder = DefaultRecordFolderViewModel.RecordFolderModel;
                _repositoryManager.ArchiveSettingsRepository.UpdateDefaultRecordFolder(_archiveSettings.DefaultRecordFolder.Id); 
            }
        }

        /// <summary>
        /// The space available for a quota is the drive's free space plus what the folder already
        /// holds. For example, 20 GB free plus a 30 GB folder gives 50, which exceeds a 45 GB
        /// request, so MaxSize becomes 45 and the space is reserved. The comparison is strictly
        /// greater, so an exactly equal amount is refused.
        /// </summary>
        private void ReserveArchiveSpace(IRecordFolderViewModel recordFoldersViewModel)
        {
            long freeSpace = DriveHelper.GetFreeSpaceOnDrive(recordFoldersViewModel.Path);

            if (freeSpace + DriveHelper.FolderSize(recordFoldersViewModel.Path) > recordFoldersViewModel.ArchiveSpace)
            {
                recordFoldersViewModel.RecordFolderModel.MaxSize = recordFoldersViewModel.ArchiveSpace;
                _archiveReserver.Reserve(recordFoldersViewModel.RecordFolderModel);
            }
            else
            {

                // When the request does not fit, the quota reverts to the saved MaxSize, and the
                // difference is added back to the drive's free space. For example, a request of 60
                // against a MaxSize of 40 adds 20. This undoes the earlier deduction made in
                // RefreshRecordFoldersInfo.
                long recSize = recordFoldersViewModel.ArchiveSpace - recordFoldersViewModel.RecordFolderModel.MaxSize;
                recordFoldersViewModel.ArchiveSpace = recordFoldersViewModel.RecordFolderModel.MaxSize;
                string driveLetter = recordFoldersViewModel.Path.Substring(0, 1);
                DrivesSpaces[driveLetter].FreeSpace = DrivesSpaces[driveLetter].FreeSpace + recSize;
            }
        }

        /// <summary>
        /// Logs the path, the old quota in GB rounded to a whole number, and the new quota in GB.
        /// </summary>
        private void AddEditQuotaSystemLogMessage(IRecordFolderViewModel recordFoldersViewModel)
        {
            _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.RecordFolderEdited,
                    AccountHelper.CurrentUserIdentityName, new[]
                        {recordFoldersViewModel.Path,
                         ((long)Math.Round(ConvertHelper.BytesToGigabytes(recordFoldersViewModel.RecordFolderModel.MaxSize))).ToString(),
                         recordFoldersViewModel.ArchiveSpaceInGb.ToString()});
        }

        #endregion

        #region Other Methods
        public void SaveRecordFolder(IRecordFolderViewModel recordFolderViewModel)
        {
            IRecordFolder recordFolderModel = recordFolderViewModel.RecordFolderModel;
            // Only folders not yet saved, with Id 0, are handled. Calling this again on a saved
            // folder does nothing.
            if (recordFolderViewModel.RecordFolderModel.Id != 0)
                return;
            recordFolderModel.Path = recordFolderViewModel.Path;
            // Reserving may roll ArchiveSpace back, so the logged size is read after this call.
            ReserveArchiveSpace(recordFolderViewModel);
            _archiveSettings.AddRecordFolder(recordFolderModel);
            recordFolderViewModel.IsNew = false;
            _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.RecordFolderCreated,
                    AccountHelper.CurrentUserIdentityName, new []{recordFolderModel.Path, recordFolderViewModel.ArchiveSpaceInGb.ToString()});

            foreach (IChannelViewModel channelViewModel in recordFolderViewModel.ChannelViewModels)
            {
                _archiveSettings.AddOrUpdateRecordFolder(channelViewModel.ChannelModel.Id, recordFolderModel);
            }
            // The repository update comes last, after the folder has been added to the settings
            // and its channels mapped to it.
            _repositoryManager.RecordFolderRepository.Update(recordFolderModel);
        }

        /// <summary>
        /// Returns only the first character, for example "D" for "D:\Video". It throws on an empty
        /// path.
        /// </summary>
        private string GetDriveLetter(string path)
        {
            return path.Substring(0, 1);
        }
        #endregion
    }

}
