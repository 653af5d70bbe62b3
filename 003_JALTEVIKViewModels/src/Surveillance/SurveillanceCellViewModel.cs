/*
 * Runs one tile of the live view. With no channel in the cell, the constructor stops after setting
 * up the alarm list, and the tile gets no streams and no recording events. With a channel, one
 * MediaSourceContainer is built for each stream, either at once when the channel is initialized or
 * after its OnChannelInitialized event on the UI thread, and then the stream of the default type
 * is played. One source plays at a time: setting SelectedMediaSource stops the one played before.
 * Recording goes through the shared ManualRecordControllerManager, whose status events refresh
 * IsRecorded. Expand, collapse, detach and close are only raised as events for the host to handle.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Archive.ManualRecordController;

namespace JALTEVIK.ViewModels.Surveillance
{
    /// <summary>
    /// One tile of the live view: plays a stream of its cell's channel (the default stream type
    /// once the channel has reported its streams), records the channel by hand and keeps the alarms
    /// of the channel. The stand-in devices have no PTZ.
    /// </summary>
    public class SurveillanceCellViewModel : ViewModelBase, ISurveillanceCellViewModel
    {
        private readonly ManualRecordControllerManager _manualRecordControllerManager;
        private readonly StreamTypes _defaultStreamType;
        private readonly IChannel _channel;
        /// <summary>
        /// Starting empty rather than null lets AvaliableStreamTypes and SelectStream run before
        /// the channel is initialized; SelectStream then selects null.
        /// </summary>
        private IEnumerable<MediaSourceContainer> _mediaSourceCollection = new List<MediaSourceContainer>();
        private MediaSourceContainer _selectedMediaSource;
        private VisibleFormatParameters _visibleFormatParameters;
        private bool _isSelected, _isMousePtzOperationsActivated, _keepAspectRatio, _isSoundSwitchOn;
        private string _channelName, _encodeType, _imageSize, _fps, _bitrate;
        private double _surveillanceCellWidth;
        private int _gridColumn, _gridRow;

        public SurveillanceCellViewModel(ISurveillanceCell surveillanceCell, VisibleFormatParameters visibleFormatParameters,
            ManualRecordControllerManager manualRecordControllerManager, StreamTypes defaultStreamType, IArchiveSettings archiveSettings)
        {
            SurveillanceCellModel = surveillanceCell;
            _visibleFormatParameters = visibleFormatParameters;
            _manualRecordControllerManager = manualRecordControllerManager;
            _defaultStreamType = defaultStreamType;
            ArchiveSettings = archiveSettings;
            RelatedEventsCollection = new ObservableCollection<AlarmEvent>();
            // Any add, remove or reset of alarms makes bound views read LastEvent again.
            RelatedEventsCollection.CollectionChanged += (sender, e) => RaisePropertyChanged("LastEvent");
            _channel = surveillanceCell.Channel;
            // A cell without a channel keeps an empty stream list, and IsRecorded stays false.
            if (_channel == null)
                return;
            _channelName = _channel.Name;
            // The manager may be null; IsRecorded then reports false and nothing subscribes to
            // record events.
            if (_manualRecordControllerManager != null)
                _manualRecordControllerManager.RecordStatusChanged += OnRecordStatusChanged;
            // Only a channel not yet initialized is subscribed to, and OnChannelInitialized
            // unsubscribes itself, so the streams are built once either way.
            if (_channel.IsInitialized)
                InitMediaSourceCollection();
            else
                _channel.OnChannelInitialized += OnChannelInitialized;
        }

        public event EventHandler ExpandRequest;
        public event EventHandler CollapseRequest;
        public event EventHandler CollapseOnDragEndRequest;
        public event EventHandler MediaSourceCollectionInitialized;
        public event EventHandler CloseRequest;
        public event EventHandler DettachRequest;

        public ISurveillanceCell SurveillanceCellModel { get; private set; }
        public IArchiveSettings ArchiveSettings { get; private set; }
        public ObservableCollection<AlarmEvent> RelatedEventsCollection { get; private set; }

        public AlarmEvent LastEvent
        {
            // The latest alarm by StartTime, or null when the list is empty; OrderBy is stable, so
            // with two alarms at the same StartTime the one added later wins.
            get { return RelatedEventsCollection.OrderBy(e => e.StartTime).LastOrDefault(); }
        }

        public string SnapshootArchiveDirectory
        {
            get { return ArchiveSettings == null ? null : ArchiveSettings.SnapShotFolder; }
        }

        public IEnumerable<MediaSourceContainer> MediaSourceCollection
        {
            get { return _mediaSourceCollection; }
        }

        public IEnumerable<StreamTypes> AvaliableStreamTypes
        {
            // Empty until InitMediaSourceCollection has run.
            get { return _mediaSourceCollection.Select(m => m.Stream.StreamType); }
        }

        /// <summary>Plays the chosen stream, stopping the one played before.</summary>
        public MediaSourceContainer SelectedMediaSource
        {
            get { return _selectedMediaSource; }
            set
            {
                // Setting the same container again neither restarts playback nor raises the
                // change; setting null stops the current stream and leaves none playing.
                if (_selectedMediaSource == value)
                    return;
                // This has to come before the assignment, because StopPlayback stops whatever
                // _selectedMediaSource holds.
                StopPlayback();
                _selectedMediaSource = value;
                if (_selectedMediaSource != null)
                    _selectedMediaSource.MediaSource.Play();
                RaisePropertyChanged("SelectedMediaSource");
            }
        }

        public bool IsRecorded
        {
            // Asked of the manager on each read; OnRecordStatusChanged only makes bound views read
            // it again.
            get { return _channel != null && _manualRecordControllerManager != null && _manualRecordControllerManager.IsRecording(_channel); }
        }

        public VisibleFormatParameters VisibleFormatParameters
        {
            get { return _visibleFormatParameters; }
            set
            {
                _visibleFormatParameters = value;
                RaisePropertyChanged("VisibleFormatParameters");
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        public string ChannelName
        {
            get { return _channelName; }
            set
            {
                _channelName = value;
                RaisePropertyChanged("ChannelName");
            }
        }

        public string EncodeType
        {
            get { return _encodeType; }
            set
            {
                _encodeType = value;
                RaisePropertyChanged("EncodeType");
            }
        }

        public string ImageSize
        {
            get { return _imageSize; }
            set
            {
                _imageSize = value;
                RaisePropertyChanged("ImageSize");
            }
        }

        public string Fps
        {
            get { return _fps; }
            set
            {
                _fps = value;
                RaisePropertyChanged("Fps");
            }
        }

        public string Bitrate
        {
            get { return _bitrate; }
            set
            {
                _bitrate = value;
                RaisePropertyChanged("Bitrate");
            }
        }

        public double SurveillanceCellWidth
        {
            get { return _surveillanceCellWidth; }
            set
            {
                _surveillanceCellWidth = value;
                RaisePropertyChanged("SurveillanceCellWidth");
            }
        }

        public int GridColumn
        {
            get { return _gridColumn; }
            set
            {
                _gridColumn = value;
                RaisePropertyChanged("GridColumn");
            }
        }

        public int GridRow
        {
            get { return _gridRow; }
            set
            {
                _gridRow = value;
                RaisePropertyChanged("GridRow");
            }
        }

        public bool KeepAspectRatio
        {
            get { return _keepAspectRatio; }
            set
            {
                _keepAspectRatio = value;
                RaisePropertyChanged("KeepAspectRatio");
            }
        }

        public bool IsSoundSwitchOn
        {
            get { return _isSoundSwitchOn; }
            set
            {
                _isSoundSwitchOn = value;
                RaisePropertyChanged("IsSoundSwitchOn");
            }
        }

        public void StopPlayback()
        {
            if (_selectedMediaSource != null)
                _selectedMediaSource.MediaSource.Stop();
        }

        public void Close(bool stopRecord = true)
        {
            StopPlayback();
            // IsRecorded is checked first, so StopRecord is not called when there is no channel or
            // no manager, or when the channel is not recording. With stopRecord false, the
            // recording keeps running after the tile closes.
            if (stopRecord && IsRecorded)
                StopRecord();
            if (_manualRecordControllerManager != null)
                _manualRecordControllerManager.RecordStatusChanged -= OnRecordStatusChanged;
            // Removing a handler that was never added, or was already removed, has no effect.
            if (_channel != null)
                _channel.OnChannelInitialized -= OnChannelInitialized;
            Raise(CloseRequest);
        }

        public void Expand()
        {
            Raise(ExpandRequest);
        }

        public void Collapse()
        {
            Raise(CollapseRequest);
        }

        public void CollapseOnDragEnd()
        {
            Raise(CollapseOnDragEndRequest);
        }

        public void SelectBestStream()
        {
            SelectStream(_defaultStreamType);
        }

        /// <summary>Plays the stream of that type, or the first stream when the channel has none of it.</summary>
        public void SelectStream(StreamTypes streamType)
        {
            // Example: streams of types Main and Sub with a Sub default select Sub; a default type
            // the channel lacks selects Main as the first stream; no streams selects null, which
            // stops playback.
            SelectedMediaSource = _mediaSourceCollection.FirstOrDefault(m => m.Stream.StreamType == streamType)
                                  ?? _mediaSourceCollection.FirstOrDefault();
        }

        public void StartRecord()
        {
            if (_channel != null)
                _manualRecordControllerManager.StartRecord(_channel);
        }

        public void StopRecord()
        {
            if (_channel != null)
                _manualRecordControllerManager.StopRecord(_channel);
        }

        /// <summary>The host has no stop-record request to answer: the cell stops its recording itself.</summary>
        public void RequestStopRecord()
        {
            StopRecord();
        }

        public void RequestDettach()
        {
            Raise(DettachRequest);
        }

        #region Ptz

        /// <summary>
        /// The cell offers no PTZ: IsPtzEnabled is false, the preset and tour lists are empty, and
        /// the commands are null, so IsMousePtzButtonVisible is false as well.
        /// </summary>
        public bool IsPtzEnabled
        {
            get { return false; }
        }

        public IEnumerable<int> PtzPresetNumberCollection
        {
            get { return Enumerable.Empty<int>(); }
        }

        public IEnumerable<int> PtzTourNumberCollection
        {
            get { return Enumerable.Empty<int>(); }
        }

        public int SelectedPtzPresetNumber { get; set; }
        public int SelectedPtzTourNumber { get; set; }
        public bool IsPtzPresetRadioBtnChecked { get; set; }
        public bool IsPtzTourRadioBtnChecked { get; set; }
        public bool IsPtzScanRadioBtnChecked { get; set; }
        public DelegateCommand PtzGoToPresetCommand { get { return null; } }
        public DelegateCommand PtzTourStartCommand { get { return null; } }
        public DelegateCommand PtzTourStopCommand { get { return null; } }
        public DelegateCommand PtzLineScanStartCommand { get { return null; } }
        public DelegateCommand PtzLineScanStopCommand { get { return null; } }

        public bool IsMousePtzOperationsActivated
        {
            get { return _isMousePtzOperationsActivated; }
            set
            {
                _isMousePtzOperationsActivated = value;
                RaisePropertyChanged("IsMousePtzOperationsActivated");
            }
        }

        public bool IsMousePtzButtonVisible
        {
            get { return IsPtzEnabled; }
        }

        #endregion

        private void OnChannelInitialized(object sender, EventArgs e)
        {
            // Unsubscribing first means a later initialization event does not build the streams
            // again.
            _channel.OnChannelInitialized -= OnChannelInitialized;
            // The channel may raise this event on another thread, and the collection and its
            // change notices belong on the UI thread.
            DispatcherHelper.CheckBeginInvokeOnUI(InitMediaSourceCollection);
        }

        private void InitMediaSourceCollection()
        {
            // ToList builds the containers once here instead of on each enumeration, and the whole
            // set replaces any earlier one.
            _mediaSourceCollection = _channel.Streams.Select(s => new MediaSourceContainer(_channel, s)).ToList();
            RaisePropertyChanged("MediaSourceCollection");
            RaisePropertyChanged("AvaliableStreamTypes");
            // Listeners hear of the new collection before SelectBestStream starts playing a stream
            // from it.
            Raise(MediaSourceCollectionInitialized);
            SelectBestStream();
        }

        private void OnRecordStatusChanged(object sender, ChannelRecordStatusChangedEventArgs e)
        {
            // The manager is shared across channels, so events for other channels are ignored by
            // their id.
            if (e.ChannelId == _channel.Id)
                DispatcherHelper.CheckBeginInvokeOnUI(() => RaisePropertyChanged("IsRecorded"));
        }

        private void Raise(EventHandler handler)
        {
            // The handler is null while nobody is subscribed.
            if (handler != null)
                handler(this, EventArgs.Empty);
        }
    }
}
