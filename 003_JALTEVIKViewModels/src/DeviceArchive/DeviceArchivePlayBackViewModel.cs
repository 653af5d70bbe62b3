/*
 * Plays back device archive recordings for the channels picked in the device tree, and exposes
 * start, stop, pause, resume and speed commands plus slider state for a view. Selecting tree items
 * rebuilds the record list. Starting a record subscribes to its frame events and begins device
 * playback on the handle of a private WinForms form. Each incoming frame updates the frame time
 * and the visible slider position, and writing FilePosition seeks by restarting playback at an
 * offset. Positions and lengths are counted in 100 ms steps, and the speed level stays within
 * -3..3.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using NLog;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.Utils;
using JALTEVIK.ViewModels.Controls.Utils;
using JALTEVIK.ViewModels.Surveillance;
using System.Windows.Forms;

namespace JALTEVIK.ViewModels.DeviceArchive
{
    public class DeviceArchivePlayBackViewModel : ViewModelBase, IDeviceArchivePlayBackViewModel
    {
        /// <summary>
        /// Length the slider falls back to after a stop.
        /// </summary>
        private const int DefaultFileLength = 1;
        /// <summary>
        /// Speed levels are counted steps from normal speed (0), not multipliers; the slow and fast
        /// commands are disabled at these bounds.
        /// </summary>
        private const int MinScaleSpeedPlay = -3;
        private const int MaxScaleSpeedPlay = 3;
        private readonly IDeviceTreeViewModel _deviceTreeViewModel;
        private readonly IArchiveSettings _archiveSettings;
        /// <summary>
        /// Stays null until the tree selection first changes.
        /// </summary>
        private List<PlayBackDeviceRecord> _recordsList;
        private PlayBackDeviceRecord _selectedRecord;
        /// <summary>
        /// Its Handle is the render target passed to each StartPlaybackByTime call.
        /// </summary>
        private readonly Form _form = new Form();
        private DelegateCommand _startPlayBackCommand;
        /// <summary>
        /// The record currently playing; null means no playback, and most command guards test it.
        /// </summary>
        private PlayBackDeviceRecord _playBackDeviceRecord;
        private DelegateCommand _stopPlayBackCommand;
        private DelegateCommand _pausePlayBackCommand;
        private DelegateCommand _resumePlayBackCommand;
        private DelegateCommand _fastPlayBackCommand;
        private DelegateCommand _slowPlayBackCommand;
        private bool _isPaused;
        private string _savedFileName;
        private DateTime? _frameDateTime;
        /// <summary>
        /// Backing value for both the FilePosition getter and VisibleFilePosition, in 100 ms units.
        /// </summary>
        private uint _fileLength;
        private uint _filePosition;
        /// <summary>
        /// When false, the next frame's time becomes _firstFrameTime, the zero point for slider
        /// positions.
        /// </summary>
        private bool _isFirstFrameTimeSet;
        private DateTime _firstFrameTime;
        private bool _isDragPositionStarted;
        private int _scaleSpeedPlay;
        private bool _keepOriginalAspectRatio;

        public DeviceArchivePlayBackViewModel(IDeviceTreeViewModel deviceTreeViewModel, IBusyIndicatorViewModel busyIndicatorViewModel, IArchiveSettings archiveSettings)
        {
            _deviceTreeViewModel = deviceTreeViewModel;
            _archiveSettings = archiveSettings;
            BusyIndicatorViewModel = busyIndicatorViewModel;
            // The recordings the devices keep for the channels selected in the tree.
            _deviceTreeViewModel.SelectedItems.CollectionChanged += (sender, e) =>
            {
                // Each change rebuilds the whole list from every selected channel over the full
                // date range; selected items that are not channels are skipped.
                _recordsList = _deviceTreeViewModel.SelectedItems.OfType<IChannelViewModel>()
                    .SelectMany(ch => PlayBackDeviceRecord.Find(ch.ChannelModel, DateTime.MinValue, DateTime.MaxValue)).ToList();
                RaisePropertyChanged("RecordsList");
            };
        }

        public IDeviceTreeViewModel DeviceTreeViewModel
        {
            get { return _deviceTreeViewModel; }
        }

        public IBusyIndicatorViewModel BusyIndicatorViewModel { get; private set; }

        public string SavedFileName
        {
            get
            {
                return _savedFileName;
            }
            set
            {
                // Guarantees a trailing backslash, so "C:\Video" is stored as "C:\Video\" and a
                // file name can be appended directly.
                _savedFileName = value.EndsWith(@"\") ? value : value + @"\";
                RaisePropertyChanged("SavedFileName");
            }
        }

        /// <summary>
        /// Длина архива
        /// </summary>
        public uint FileLength
        {
            get
            {
                return _fileLength;
            }
            set
            {
                // Skips the change notification when the value has not changed.
                if (FileLength == value)
                    return;
                _fileLength = value;
                RaisePropertyChanged("FileLength");
            }
        }

        /// <summary>
        /// Текущая позиция в архиве
        /// </summary>
        public uint FilePosition
        {
            get
            {
                return _filePosition;
            }
            set
            {
                // Seeking to 0 makes the next frame the new zero point for positions; other seeks
                // keep the old zero point.
                if (value == 0)
                    _isFirstFrameTimeSet = false;
                ScaleSpeedPlay = 0;
                StartPlayBackByTime(GetTimeByPosition(value));
                // The seek may change the speed-level checks, so the view re-reads the combined
                // flag.
                RaisePropertyChanged("CanExecuteScalePlaybackSpeed");
            }
        }

        public bool IsDragPositionStarted
        {
            get { return _isDragPositionStarted; }
            set
            {
                _isDragPositionStarted = value;
                RaisePropertyChanged("IsDragPositionStarted");
            }
        }

        public int ScaleSpeedPlay
        {
            get { return _scaleSpeedPlay; }
            set
            {
                _scaleSpeedPlay = value;
                RaisePropertyChanged("ScaleSpeedPlay");
            }
        }

        private TimeSpan GetTimeByPosition(uint value)
        {
            // One position unit is 100 ms, so position 25 maps to 2.5 seconds.
            return TimeSpan.FromMilliseconds(value*100);
        }

        /// <summary>
        /// Позиция ползунка (изменяется только при проигрывании воспроизведения)
        /// </summary>
        public uint VisibleFilePosition
        {
            set
            {
                // While the user drags the slider, frame updates must not move it under the
                // cursor.
                if (IsDragPositionStarted || _filePosition == value)
                    return;
                _filePosition = value;
                // Raises FilePosition rather than this write-only property, so a slider bound to
                // FilePosition reads the new _filePosition.
                RaisePropertyChanged("FilePosition");
            }
        }

        /// <summary>
        /// Время текущего кадра в архиве
        /// </summary>
        public DateTime? FrameDateTime
        {
            get { return _frameDateTime; }
            set
            {
                _frameDateTime = value;
                RaisePropertyChanged("FrameDateTime");
            }
        }

        /// <summary>
        /// Показывать видео без искажений
        /// </summary>
        public bool KeepOriginalAspectRatio
        {
            get { return _keepOriginalAspectRatio; }
            set
            {
                _keepOriginalAspectRatio = value;
                RaisePropertyChanged("KeepOriginalAspectRatio");
            }
        }

        /// <summary>
        /// Команда запуска воспроизведения архива
        /// </summary>
        public DelegateCommand StartPlayBackCommand
        {
            get { return _startPlayBackCommand ?? (_startPlayBackCommand = new DelegateCommand(StartPlayBack, CanExecuteStartPlayBack)); }
        }

        /// <summary>
        /// Команда остановки воспроизведения архива
        /// </summary>
        public DelegateCommand StopPlayBackCommand
        {
            get { return _stopPlayBackCommand ?? (_stopPlayBackCommand = new DelegateCommand(StopPlayBack, CanExecuteStopPlayBack)); }
        }

        /// <summary>
        /// Команда паузы воспроизведения архива
        /// </summary>
        public DelegateCommand PausePlayBackCommand
        {
            get { return _pausePlayBackCommand ?? (_pausePlayBackCommand = new DelegateCommand(PausePlayBack, CanExecutePausePlayBack)); }
        }

        /// <summary>
        /// Команда возобновления воспроизведения архива
        /// </summary>
        public DelegateCommand ResumePlayBackCommand
        {
            get { return _resumePlayBackCommand ?? (_resumePlayBackCommand = new DelegateCommand(ResumePlayBack, CanExecuteResumePlayBack)); }
        }

        /// <summary>
        /// Команда ускорения воспроизведения архива
        /// </summary>
        public DelegateCommand FastPlayBackCommand
        {
            get {
                return _fastPlayBackCommand ?? (_fastPlayBackCommand = new DelegateCommand(FastPlayBack, CanExecuteFastPlayBack));
            }
        }

        private bool CanExecuteFastPlayBack()
        {
            // Raising the speed is allowed only while playing, not paused and below level 3.
            return _playBackDeviceRecord != null && !_isPaused && ScaleSpeedPlay < MaxScaleSpeedPlay;
        }

        private void FastPlayBack()
        {
            IncreasePlaybackSpeed();
        }

        /// <summary>
        /// Команда замедления воспроизведения архива
        /// </summary>
        public DelegateCommand SlowPlayBackCommand
        {
            get {
                return _slowPlayBackCommand ?? (_slowPlayBackCommand = new DelegateCommand(SlowPlayBack, CanExecuteSlowPlayBack));
            }
        }

        private bool CanExecuteSlowPlayBack()
        {
            return _playBackDeviceRecord != null && !_isPaused && ScaleSpeedPlay > MinScaleSpeedPlay;
        }

        /// <summary>
        /// True while the speed can go either way ("playing and not paused" included); raised
        /// after each state change.
        /// </summary>
        public bool CanExecuteScalePlaybackSpeed
        {
            get { return CanExecuteSlowPlayBack() || CanExecuteFastPlayBack(); }
        }

        private void SlowPlayBack()
        {
            DecreasePlaybackSpeed();
        }

        public bool IncreasePlaybackSpeed()
        {
            // Requires an active record. The level counter only moves when the device reports
            // success, so it follows the device's actual speed.
            bool result = _playBackDeviceRecord.FastPlayBack();
            if(result)
                ScaleSpeedPlay += 1;
            return result;
        }

        public bool DecreasePlaybackSpeed()
        {
            bool result = _playBackDeviceRecord.SlowPlayBack();
            if(result)
                ScaleSpeedPlay -= 1;
            return result;
        }

        private bool CanExecuteResumePlayBack()
        {
            return _playBackDeviceRecord != null && _isPaused;
        }

        private void ResumePlayBack()
        {
            _isPaused = false;
            // Clearing _isPaused re-enables the speed commands, so the combined flag is raised
            // after it.
            _playBackDeviceRecord.PausePlayBack(false);
            RaisePropertyChanged("CanExecuteScalePlaybackSpeed");
        }

        private bool CanExecutePausePlayBack()
        {
            return _playBackDeviceRecord != null && !_isPaused;
        }

        private void PausePlayBack()
        {
            _isPaused = true;
            _playBackDeviceRecord.PausePlayBack(true);
            RaisePropertyChanged("CanExecuteScalePlaybackSpeed");
        }

        private bool CanExecuteStopPlayBack()
        {
            return _playBackDeviceRecord != null;
        }

        private bool CanExecuteStartPlayBack()
        {
            return SelectedRecord != null;
        }

        private void StartPlayBack()
        {
            // Stops the previous record first so its frame handler is detached before the new one
            // is attached.
            if (_playBackDeviceRecord != null)
                StopPlayBack();
            _playBackDeviceRecord = SelectedRecord;
            RaisePropertyChanged("IsPlaybackStarted");
            RaisePropertyChanged("PlaybackChannelDescription");
            // The handler is attached before playback starts so the first frame is not missed.
            _playBackDeviceRecord.NewFrameInfo += PlayBackDeviceRecordOnNewFrameInfo;
            // Record duration in 100 ms units, e.g. a 10-minute record gives 600000 ms / 100 =
            // 6000.
            FileLength = (uint)((_playBackDeviceRecord.NetRecordFileInfo.EndTime - _playBackDeviceRecord.NetRecordFileInfo.StartTime).TotalMilliseconds/100);
            _isPaused = false;
            _isFirstFrameTimeSet = false;
            ScaleSpeedPlay = 0;
            // Playback always begins at the record's own StartTime.
            _playBackDeviceRecord.StartPlaybackByTime(_form.Handle, _playBackDeviceRecord.NetRecordFileInfo.StartTime);
            PausePlayBackCommand.RaiseCanExecuteChanged();
            RaisePropertyChanged("CanExecuteScalePlaybackSpeed");
        }

        private void StartPlayBackByTime(TimeSpan ts)
        {
            if (_playBackDeviceRecord == null)
                return;
            // A seek is a stop followed by a new start at the target time; it also clears the
            // paused state.
            _playBackDeviceRecord.StopPlayBack();
            _isPaused = false;
            _playBackDeviceRecord.StartPlaybackByTime(_form.Handle, _playBackDeviceRecord.NetRecordFileInfo.StartTime + ts);
        }

        /// <summary>
        /// Описание, какой в данный момент идет поток и с какого девайса
        /// </summary>
        public string PlaybackChannelDescription
        {
            get { return _playBackDeviceRecord == null ? string.Empty : string.Format("{0} : {1}", _playBackDeviceRecord.CoupledChannel.CoupledDevice.Name, _playBackDeviceRecord.CoupledChannel.Name); }
        }

        /// <summary>
        /// Идет ли воспроизведение в данный момент
        /// </summary>
        public bool IsPlaybackStarted
        {
            get { return _playBackDeviceRecord != null; }
        }

        private void PlayBackDeviceRecordOnNewFrameInfo(object sender, FrameInfoEventArgs frameInfoEventArgs)
        {
            // Frames from a record that is no longer current are ignored, and that record's
            // handler is detached so it stops reporting.
            if (!ReferenceEquals(_playBackDeviceRecord, sender))
            {
                var playBackDeviceRecord = sender as PlayBackDeviceRecord;
                if (playBackDeviceRecord != null)
                    playBackDeviceRecord.NewFrameInfo -= PlayBackDeviceRecordOnNewFrameInfo;
                return;
            }
            if (!_isFirstFrameTimeSet)
            {
                _isFirstFrameTimeSet = true;
                _firstFrameTime = frameInfoEventArgs.DateTime;
            }
            FrameDateTime = frameInfoEventArgs.DateTime;
            // Goes through VisibleFilePosition, so the slider does not move during a drag.
            VisibleFilePosition = CalcFilePosition(frameInfoEventArgs.DateTime);
        }

        private uint CalcFilePosition(DateTime frameDateTime)
        {
            // Position is measured from the first received frame, not from
            // NetRecordFileInfo.StartTime; e.g. first frame at 12:00:00.0 and current at
            // 12:00:02.5 gives 2500 / 100 = 25.
            return (uint)((frameDateTime - _firstFrameTime).TotalMilliseconds / 100);
        }

        /// <summary>
        /// Остановка воспроизведения
        /// </summary>
        private void StopPlayBack()
        {
            // Detaches before stopping so no late frame updates the cleared state.
            _playBackDeviceRecord.NewFrameInfo -= PlayBackDeviceRecordOnNewFrameInfo;
            _playBackDeviceRecord.StopPlayBack();
            FrameDateTime = null;
            // Cleared before the notifications so IsPlaybackStarted and PlaybackChannelDescription
            // read the stopped state.
            _playBackDeviceRecord = null;
            RaisePropertyChanged("IsPlaybackStarted");
            RaisePropertyChanged("PlaybackChannelDescription");
            _isPaused = false;
            // Ignored if the user is dragging the slider or the position is already 0.
            VisibleFilePosition = 0;
            FileLength = DefaultFileLength;
            RaisePropertyChanged("CanExecuteScalePlaybackSpeed");
        }

        public List<PlayBackDeviceRecord> RecordsList
        {
            get { return _recordsList; }
        }

        /// <summary>
        /// Запись, выбранная для воспроизведения
        /// </summary>
        public PlayBackDeviceRecord SelectedRecord
        {
            get { return _selectedRecord; }
            set
            {
                _selectedRecord = value;
                RaisePropertyChanged("SelectedRecord");
            }
        }

        public IArchiveSettings ArchiveSettings
        {
            get { return _archiveSettings; }
        }
    }
}
