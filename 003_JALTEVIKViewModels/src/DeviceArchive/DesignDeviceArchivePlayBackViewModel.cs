/*
 * Implements IDeviceArchivePlayBackViewModel with auto-properties and fixed return values, with no
 * device, archive or database access. It does not derive from ViewModelBase, so setting a property
 * raises no change notification. The commands with private setters are never assigned in this
 * class, so they read as null.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.ViewModels.Controls.Utils;
using Entities.DeviceOriented;
using DevExpress.Xpf.Mvvm;

using JALTEVIK.ViewModels.Surveillance;
namespace JALTEVIK.ViewModels.DeviceArchive
{
    public class DesignDeviceArchivePlayBackViewModel : IDeviceArchivePlayBackViewModel
    {
        /// <summary>
        /// Never assigned, so both child view models read as null.
        /// </summary>
        public IDeviceTreeViewModel DeviceTreeViewModel { get; private set; }

        public IBusyIndicatorViewModel BusyIndicatorViewModel { get; private set; }

        public DelegateCommand RefreshRecordListCommand { get; private set; }
        /// <summary>
        /// RecordsList is never assigned, so it reads as null. SelectedRecord and the position
        /// properties below hold whatever a caller sets.
        /// </summary>
        public List<PlayBackDeviceRecord> RecordsList { get; private set; }
        public PlayBackDeviceRecord SelectedRecord { get; set; }

        public DelegateCommand StartPlayBackCommand { get; private set; }
        public DelegateCommand StopPlayBackCommand { get; private set; }
        public DelegateCommand PausePlayBackCommand { get; private set; }
        public DelegateCommand ResumePlayBackCommand { get; private set; }

        /// <summary>
        /// Typed uint, unlike the int DownloadProgress of BusyIndicatorViewModel.
        /// </summary>
        public uint DownloadProgress { get; set; }
        public DelegateCommand StopDownloadCommand { get; private set; }
        public bool IsDownloadStarted { get; set; }
        public DelegateCommand StartDownloadCommand { get; private set; }



        public DateTime? FrameDateTime { get; set; }
        public uint FileLength { get; set; }
        public uint FilePosition { get; set; }

        public bool IsDragPositionStarted { get; set; }

        /// <summary>
        /// Nothing here calls the private setter, so this stays false.
        /// </summary>
        public bool IsPlaybackStarted { get; private set; }

        public IArchiveSettings ArchiveSettings
        {
            get { throw new NotImplementedException(); }
        }

        public string PlaybackChannelDescription
        {
            get { throw new NotImplementedException(); }
        }
        public DelegateCommand FastPlayBackCommand
        {
            get { throw new NotImplementedException (); }
        }

        public DelegateCommand SlowPlayBackCommand
        {
            get { throw new NotImplementedException(); }
        }

        public int ScaleSpeedPlay
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool CanExecuteScalePlaybackSpeed
        {
            get
            {
                throw new NotImplementedException();
            }
        }

        public bool KeepOriginalAspectRatio
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public bool IncreasePlaybackSpeed()
        {
            throw new NotImplementedException();
        }

        public bool DecreasePlaybackSpeed()
        {
            throw new NotImplementedException();
        }


        /// <summary>
        /// Each read builds a new empty collection and the setter discards its value, so the result
        /// is always empty. Items a caller adds on one read are gone on the next.
        /// </summary>
        public ObservableCollection<ITreeNode> SearchResult 
        {
            get
            {
                return new ObservableCollection<ITreeNode>();
            }
            set
            {

            }

        }

        /// <summary>
        /// A plain settable list, null until a caller assigns one.
        /// </summary>
        public List<PlayBackDeviceRecord> SelectedExportTreeNodes { get; set; }

        public ITreeNode SelectedTreeNode
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }


        /// <summary>
        /// Constant values, returned regardless of any download state set on this object.
        /// </summary>
        public uint DownloadedFilesCount
        {
            get { return 10; }
        }

        public uint DownloadedFileIndex
        {
            get { return 2; }
        }
    }
}
