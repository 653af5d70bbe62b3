/*
 * View model for one channel's row on a recording-mode screen. It relays the channel's status and
 * name, lets the user pick a recording mode (stop, continuous or one of the non-permanent
 * schedules) and a stream type to record, and reports whether either differs from what is stored.
 * The constructor subscribes to the channel, its coupled device and the shared schedule list, and
 * Release removes those subscriptions. Stream types start unavailable and are marked available
 * from the channel's streams once the channel is initialized, either at construction or later on
 * the UI thread. The setters of CurrentSchedule, SelectedScheduleType and SelectedSchedule keep
 * the three in step.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.ViewModels.Archive.Interface;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.Archive
{
    public class RecordModeChannelViewModel : ViewModelBase, IRecordModeChannelViewModel
    {
        private readonly IChannel _channelModel;
        private readonly IArchiveSettings _archiveSettings;

        /// <summary>
        /// Only non-permanent schedules; Schedules_CollectionChanged keeps this list in step with
        /// the settings list.
        /// </summary>
        private ObservableCollection<ISchedule> _avaliableSchedules;
        private ISchedule _selectedSchedule;

        private ScheduleType _selectedScheduleType;
        private ISchedule _currentSchedule;
        private readonly ObservableCollection<StreamTypeViewModel> _avaliableStreamTypes = new ObservableCollection<StreamTypeViewModel>();
        private readonly IValueConverter _streamTypeCanSelectDataProvider;

        private string _recordFolderName;
        /// <summary>
        /// Written by InitStreamTypes, which can run from the constructor or later on the UI
        /// thread, and read by property getters.
        /// </summary>
        private volatile bool _isInit;
        private StreamTypeViewModel _recordableStream;
        private DelegateCommand<object> _setRecStreamTypeCommand;

        public RecordModeChannelViewModel(IChannel channelModel, IArchiveSettings archiveSettings)
        {
            _channelModel = channelModel;
            _archiveSettings = archiveSettings;

            _channelModel.OnChannelInitialized += _channelModel_OnChannelInitialized;
            _channelModel.PropertyChanged += ChannelModelPropertyChanged;
            _channelModel.CoupledDevice.PropertyChanged += CoupledDevice_PropertyChanged;

            // Permanent schedules are left out of the list the user picks from.
            _avaliableSchedules =
                new ObservableCollection<ISchedule>(_archiveSettings.ScheduleSettings.Schedules.Where(s => !s.IsPermanent));

            _archiveSettings.ScheduleSettings.Schedules.CollectionChanged += Schedules_CollectionChanged;

            // One entry per StreamTypes value except Unknown, each unavailable until
            // InitStreamTypes marks it.
            foreach (StreamTypes st in Enum.GetValues(typeof(StreamTypes)))
            {
                if (st != StreamTypes.Unknown)
                    _avaliableStreamTypes.Add(new StreamTypeViewModel(st, false));
            }
            // Null when the channel's record stream type is Unknown or not in the list, until
            // the user picks a stream.
            RecordableStream = _avaliableStreamTypes.FirstOrDefault(x => x.StreamType == _channelModel.RecordStreamType);

            // If the channel is not yet initialized, the OnChannelInitialized handler runs the
            // sync later; the IsInit guard stops a second run if both paths fire.
            if (_channelModel.IsInitialized)
                InitStreamTypes();
        }

        /// <summary>
        /// Re-raises "Name" on the UI thread when the coupled device's name changes.
        /// </summary>
        void CoupledDevice_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Name":
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        RaisePropertyChanged("Name");
                    });
                    break;
                default:
                    break;
            }
        }

        void _channelModel_OnChannelInitialized(object sender, EventArgs e)
        {
            // Unsubscribes first, so the sync is queued at most once per instance even if the
            // event is raised again.
            _channelModel.OnChannelInitialized -= _channelModel_OnChannelInitialized;
            DispatcherHelper.CheckBeginInvokeOnUI(InitStreamTypes);
        }

        /// <summary>
        /// Производит синхронизацию возможных потоков записи и возможных типов потоков
        /// </summary>
        private void InitStreamTypes()
        {
            // Stops a second run, for example when the constructor has already synced and the
            // initialized event arrives too.
            if (IsInit)
                return;
            try
            {
                // A stream whose type has no entry in the list is skipped.
                foreach (var stream in _channelModel.Streams)
                {
                    var streamTypeViewModel = _avaliableStreamTypes.FirstOrDefault(x => x.StreamType == stream.StreamType);
                    if (streamTypeViewModel != null)
                        streamTypeViewModel.IsAvaliable = true;
                }
                // Set only after the loop completes; if an ArgumentNullException escapes the loop,
                // IsInit stays false and IsRecordableStreamChanged keeps returning false.
                IsInit = true;
            }
            catch (ArgumentNullException)
            {
            }
        }

        /// <summary>
        /// Все возможные потоки записи.
        /// </summary>
        public ObservableCollection<StreamTypeViewModel> AvaliableStreamTypes
        {
            get { return _avaliableStreamTypes; }
        }

        void Schedules_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Updates the existing collection in place instead of replacing it, so bindings keep
            // the same instance. For example, with A and B listed and settings now holding B and
            // C, C is added and A is removed.
            var schedules = _archiveSettings.ScheduleSettings.Schedules.Where(s => !s.IsPermanent);
            var modifiedSchedules = schedules as IList<ISchedule> ?? schedules.ToList();

            foreach (var schedulesToAdd in modifiedSchedules.Where(source => !_avaliableSchedules.Contains(source)))
            {
                _avaliableSchedules.Add(schedulesToAdd);
            }

            var toRemove =
                _avaliableSchedules.Where(schedule => !modifiedSchedules.Contains(schedule)).ToList();

            // If the removed schedule was the current choice, the mode falls back to StopSchedule.
            foreach (var item in toRemove)
            {
                _avaliableSchedules.Remove(item);
                if (CurrentSchedule == item)
                    CurrentSchedule = StopSchedule;
            }
            RaisePropertyChanged("AnySchedules");
            RaisePropertyChanged("SelectedSchedule");
        }

        public IEnumerable<IStreamViewModel> StreamViewModelCollection
        {
            get { return null; }
        }

        /// <summary>
        /// The channel's "Name" change is raised as "ChannelName", the property this class exposes.
        /// </summary>
        private void ChannelModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Status":
                    DispatcherHelper.CheckBeginInvokeOnUI(() => RaisePropertyChanged("Status"));
                    break;
                case "Name":
                    DispatcherHelper.CheckBeginInvokeOnUI(() => RaisePropertyChanged("ChannelName"));
                    break;
                default:
                    break;
            }
        }

        public IChannel ChannelModel
        {
            get { return _channelModel; }
        }

        public string ChannelName
        {
            get { return _channelModel.Name; }
        }

        public long Id
        {
            get { return _channelModel.Id; }
        }

        public ChannelStatuses Status { get { return _channelModel.Status; } }

        public IEnumerable<ISchedule> Schedules
        {
            get { return _avaliableSchedules; }
        }

        /// <summary>
        /// Read from the settings list rather than _avaliableSchedules; Schedules_CollectionChanged
        /// raises it after each change.
        /// </summary>
        public bool AnySchedules
        {
            get { return _archiveSettings.ScheduleSettings.Schedules.Any(s => !s.IsPermanent); }
        }

        public ISchedule SelectedSchedule
        {
            get { return _selectedSchedule; }
            set
            {
                // Null switches to Stop and moves the selection to the first remaining schedule,
                // or to null if the list is empty.
                if (value == null)
                {
                    CurrentSchedule = StopSchedule;
                    SelectedScheduleType = ScheduleType.Stop;
                    _selectedSchedule = _avaliableSchedules.FirstOrDefault();
                }
                else
                {
                    _selectedSchedule = value;
                    // The pick takes effect only while the mode is Schedule; under Stop or
                    // Continuous it is just remembered for later.
                    if (SelectedScheduleType == ScheduleType.Schedule)
                        CurrentSchedule = SelectedSchedule; //значение может измениться если остановить канал
                }

                RaisePropertyChanged("SelectedSchedule");
                RaisePropertyChanged("CurrentSchedule");
                RaisePropertyChanged("SelectedScheduleType");
            }
        }

        public ScheduleType SelectedScheduleType
        {
            get { return _selectedScheduleType; }
            set
            {
                _selectedScheduleType = value;
                // Stop maps to the schedule with Id 2, Continuous to Id 1, and Schedule to the
                // remembered selection, which may be null. Because the field is written directly,
                // only these two names are raised.
                if (_selectedScheduleType == ScheduleType.Stop)
                    _currentSchedule = StopSchedule;
                else if (_selectedScheduleType == ScheduleType.Continuous)
                    _currentSchedule = ContinousSchedule;
                else if (_selectedScheduleType == ScheduleType.Schedule)
                    _currentSchedule = _selectedSchedule;
                RaisePropertyChanged("SelectedScheduleType");
                RaisePropertyChanged("CurrentSchedule");
            }
        }

        public StreamTypeViewModel RecordableStream
        {
            get { return _recordableStream; }
            set
            {
                // Changes only the pick; the channel itself is updated by
                // ApplyRecordStreamChanges.
                _recordableStream = value;
                RaisePropertyChanged("RecordableStream");
                RaisePropertiesChanged("IsRecordableStreamChanged");
            }
        }

        public bool IsRecordableStreamChanged
        {
            // Always false before initialization, so a pending change is not reported while
            // availability is still unknown, and while no stream is picked.
            get { return _recordableStream != null && _recordableStream.StreamType != _channelModel.RecordStreamType && IsInit; }
        }

        /// <summary>
        /// Writes the picked type to the channel, so IsRecordableStreamChanged becomes false until
        /// another pick. With no pick, nothing is written.
        /// </summary>
        public void ApplyRecordStreamChanges()
        {
            if (RecordableStream != null)
                _channelModel.RecordStreamType = RecordableStream.StreamType;

            RaisePropertiesChanged("IsRecordableStreamChanged");
        }

        #region Folders

        public string RecordFolderName
        {
            // Until a name is set here, each read asks the settings for the folder stored under
            // this channel's Id.
            get { return _recordFolderName ?? _archiveSettings.GetRecordFolder(Id).Path; }
            set
            {
                _recordFolderName = value;
                RaisePropertyChanged("RecordFolderName");
            }
        }

        /// <summary>
        /// Raises all three linked names but leaves _selectedScheduleType unchanged.
        /// </summary>
        public ISchedule CurrentSchedule
        {
            get { return _currentSchedule; }
            set
            {
                _currentSchedule = value;
                RaisePropertyChanged("CurrentSchedule");
                RaisePropertyChanged("SelectedScheduleType");
                RaisePropertyChanged("SelectedSchedule");
            }
        }

        /// <summary>
        /// Looked up by fixed Id in the full settings list on every read; null if no schedule has
        /// that Id.
        /// </summary>
        public ISchedule StopSchedule { get { return _archiveSettings.ScheduleSettings.Schedules.FirstOrDefault(s => s.Id == 2); } }
        public ISchedule ContinousSchedule { get { return _archiveSettings.ScheduleSettings.Schedules.FirstOrDefault(s => s.Id == 1); } }
        #endregion

        /// <summary>
        /// Lets go of the channel's, its device's and the schedules' events once the screen has
        /// built its rows anew.
        /// </summary>
        public void Release()
        {
            _channelModel.OnChannelInitialized -= _channelModel_OnChannelInitialized;
            _channelModel.PropertyChanged -= ChannelModelPropertyChanged;
            _channelModel.CoupledDevice.PropertyChanged -= CoupledDevice_PropertyChanged;
            _archiveSettings.ScheduleSettings.Schedules.CollectionChanged -= Schedules_CollectionChanged;
        }

        public bool IsInit
        {
            get { return _isInit; }
            private set
            {
                _isInit = value;
                RaisePropertyChanged("IsInit");
            }
        }

        public bool IsScheduleChanged
        {
            get
            {
                // Compares by Id with the stored assignment. For example, a stored schedule with
                // Id 1 and a current StopSchedule with Id 2 give true.
                var current = _archiveSettings.ScheduleSettings.GetScheduleByChannelId(Id);
                // A channel with no assigned schedule is shown as Stop, so any other mode is a change.
                if (current == null) return _currentSchedule != StopSchedule;
                return _currentSchedule.Id != current.Id;
            }
        }
    }
}
