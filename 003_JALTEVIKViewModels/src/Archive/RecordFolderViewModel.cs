/*
 * Wraps one IRecordFolder for editing. Path and ArchiveSpace are copied from the model and changed
 * only here, and RecordFolderIsChanged marks edits. A quota edit in gigabytes moves bytes out of
 * or back into the given DriveSpace, while the folder's used size and the drive's total are read
 * from disk on each get. Any change to ChannelViewModels marks the folder changed and has the
 * owning VideoArchiveViewModel recount channels and devices, and Relocate pulls in the channels
 * selected in the owner's other folders.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Helpers;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{
    /// <summary>
    /// One record folder of the video-archive screen: its quota (ArchiveSpace, bytes, the model's
    /// MaxSize until changed), the space of its drive, and its channels.
    /// </summary>
    public class RecordFolderViewModel : ViewModelBase, IRecordFolderViewModel
    {
        /// <summary>
        /// 1024 cubed bytes; the Gb figures here divide by it and truncate, except
        /// ArchiveSpaceInGb, which rounds ConvertHelper's result.
        /// </summary>
        private const long BytesInGb = 1073741824L;
        private readonly VideoArchiveViewModel _owner;
        /// <summary>
        /// The free drive space shown is this object's figure as adjusted by quota edits, not a
        /// fresh disk reading.
        /// </summary>
        private readonly DriveSpace _driveSpace;
        private readonly ObservableCollection<IChannelViewModel> _channelViewModels = new ObservableCollection<IChannelViewModel>();
        private readonly ObservableCollection<IChannelViewModel> _selectedChannelViewModels = new ObservableCollection<IChannelViewModel>();
        private string _path;
        private long _archiveSpace;
        private bool _recordFolderIsChanged;
        private string _devicesCount;
        private int _recordedChannelsCount;
        private DelegateCommand _relocationCommand;

        public RecordFolderViewModel(VideoArchiveViewModel owner, IRecordFolder recordFolder, DriveSpace driveSpace)
        {
            _owner = owner;
            _driveSpace = driveSpace;
            RecordFolderModel = recordFolder;
            _path = recordFolder.Path;
            _archiveSpace = recordFolder.MaxSize;
            // A model Id of 0 marks a folder that is not yet stored.
            IsNew = recordFolder.Id == 0;
            // Relocate's removals and adds fire this handler in both folders, so the source and
            // the target folder are both marked changed and recounted.
            _channelViewModels.CollectionChanged += (sender, e) =>
            {
                RecordFolderIsChanged = true;
                // Only ChannelViewModel items are passed for counting; other IChannelViewModel
                // items in the list are skipped.
                _owner.CountRecordedChannelsDevices(_channelViewModels.OfType<ChannelViewModel>(), this);
            };
        }

        public IRecordFolder RecordFolderModel { get; private set; }

        public string Path
        {
            get { return _path; }
            set
            {
                _path = value;
                RaisePropertyChanged("Path");
            }
        }

        public long ArchiveSpace
        {
            get { return _archiveSpace; }
            set
            {
                _archiveSpace = value;
                RecordFolderIsChanged = true;
                // Only what the quota changes: the used and drive figures walk the disk.
                RaisePropertyChanged("ArchiveSpace");
                RaisePropertyChanged("ArchiveSpaceInGb");
                RaisePropertyChanged("FreeArchiveSpaceInGb");
                RaisePropertyChanged("RecordFolderQuotaTooltip");
            }
        }

        public long ArchiveSpaceInGb
        {
            get { return (long)Math.Round(ConvertHelper.BytesToGigabytes(ArchiveSpace)); }
            set
            {
                // A quota edited on screen takes its increase from the drive until it is saved or
                // refused (ReserveArchiveSpace credits a refused one back).
                _driveSpace.FreeSpace -= value * BytesInGb - ArchiveSpace;
                ArchiveSpace = value * BytesInGb;
                RaisePropertyChanged("FreeDriveSpaceInGb");
            }
        }

        public long UsedArchiveSpace
        {
            get { return DriveHelper.FolderSize(Path); }
        }

        public long UsedArchiveSpaceInGb
        {
            get { return UsedArchiveSpace / BytesInGb; }
        }

        public long FreeArchiveSpaceInGb
        {
            // Clamped at zero: a folder using 12 Gb of a 10 Gb quota shows 0 free, not a negative
            // figure.
            get { return Math.Max(0, ArchiveSpace - UsedArchiveSpace) / BytesInGb; }
        }

        public long TotalDriveSpaceInGb
        {
            get { return DriveHelper.GetTotalSpaceOnDrive(Path) / BytesInGb; }
        }

        public long FreeDriveSpaceInGb
        {
            get { return _driveSpace.FreeSpace / BytesInGb; }
        }

        public long UsedDriveSpaceInGb
        {
            // Both terms are truncated before the subtraction, so the result can differ from a
            // byte-exact figure by up to a gigabyte.
            get { return TotalDriveSpaceInGb - FreeDriveSpaceInGb; }
        }

        public bool IsNew { get; set; }
        public bool ReserveApproved { get; set; }

        public bool RecordFolderIsChanged
        {
            get { return _recordFolderIsChanged; }
            set
            {
                _recordFolderIsChanged = value;
                RaisePropertyChanged("RecordFolderIsChanged");
            }
        }

        public ObservableCollection<IChannelViewModel> ChannelViewModels
        {
            get { return _channelViewModels; }
        }

        public ObservableCollection<IChannelViewModel> SelectedChannelViewModels
        {
            get { return _selectedChannelViewModels; }
        }

        /// <summary>Moves the channels selected in the other folders into this one.</summary>
        public DelegateCommand RelocationCommand
        {
            get { return _relocationCommand ?? (_relocationCommand = new DelegateCommand(Relocate)); }
        }

        public string DevicesCount
        {
            get { return _devicesCount; }
            set
            {
                _devicesCount = value;
                RaisePropertyChanged("DevicesCount");
            }
        }

        public int RecordedChannelsCount
        {
            get { return _recordedChannelsCount; }
            set
            {
                _recordedChannelsCount = value;
                RaisePropertyChanged("RecordedChannelsCount");
                RaisePropertyChanged("IsAvailableForChanges");
            }
        }

        /// <summary>The quota is not changed while a channel of the folder records.</summary>
        public bool IsAvailableForChanges
        {
            // The owner is asked on every read; RecordedChannelsCount raises this property so
            // views read it again after a recount.
            get { return !_owner.IsFolderRecording(this); }
        }

        public string RecordFolderQuotaTooltip
        {
            get { return Path + ": " + ArchiveSpaceInGb + " / " + FreeDriveSpaceInGb; }
        }

        /// <summary>
        /// Unlike the ArchiveSpace setter, this also raises the figures read from disk, so the
        /// folder and the drive are scanned again when the view reads them.
        /// </summary>
        public void RaiseFieldsPropertyChanged()
        {
            RaisePropertyChanged("ArchiveSpace");
            RaisePropertyChanged("ArchiveSpaceInGb");
            RaisePropertyChanged("UsedArchiveSpaceInGb");
            RaisePropertyChanged("FreeArchiveSpaceInGb");
            RaisePropertyChanged("TotalDriveSpaceInGb");
            RaisePropertyChanged("FreeDriveSpaceInGb");
            RaisePropertyChanged("UsedDriveSpaceInGb");
            RaisePropertyChanged("RecordFolderQuotaTooltip");
        }

        private void Relocate()
        {
            // Channels come from every other folder of the owner; ToList copies each selection
            // because the loop changes it.
            foreach (var folder in _owner.RecordFoldersViewModels.Where(f => f != this))
            {
                foreach (var channelViewModel in folder.SelectedChannelViewModels.ToList())
                {
                    folder.ChannelViewModels.Remove(channelViewModel);
                    folder.SelectedChannelViewModels.Remove(channelViewModel);
                    // The channel leaves the source folder before it is added here, so it is never
                    // in two folders' lists at once.
                    ChannelViewModels.Add(channelViewModel);
                }
            }
        }
    }
}
