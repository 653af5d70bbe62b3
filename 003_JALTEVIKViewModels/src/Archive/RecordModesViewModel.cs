/*
 * Shows the archive record mode of every channel on every perimeter device as editable rows, and
 * writes the edits back. The constructor subscribes to perimeter changes and record-folder link
 * changes, then calls Init. Init rebuilds the device rows and a flat channel list, choosing each
 * channel's schedule from the archive settings. The copy methods push one channel's current
 * schedule onto other rows through that same selection helper. SaveSettings stores the changed
 * schedules, re-plans the day for those channels, then applies stream edits and saves every
 * channel model; the save command is enabled while any channel reports a schedule or stream
 * change.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{
	public class RecordModesViewModel : ViewModelBase, IRecordModesViewModel
	{
		#region Fields

		private readonly ISystemPerimeter _systemPerimeter;
		private readonly IArchiveSettings _archiveSettings;
		private readonly IRecordPlanner _recordPlanner;
	    private readonly IRepositoryManager _repositoryManager;
        private ObservableCollection<IRecordModeDeviceViewModel> _selectedItems = new ObservableCollection<IRecordModeDeviceViewModel>();
        DelegateCommand _saveScheduleSettingsCommand;

        private readonly ObservableCollection<IRecordModeDeviceViewModel> _deviceCollection = new ObservableCollection<IRecordModeDeviceViewModel>();
        private IRecordModeChannelViewModel _selectedChannelViewModel;
	    private volatile bool _saveScheduleSettingsExecuted;
	    private DelegateCommand _saveRecordStreamTypesCommand;
        private DelegateCommand _saveSettingsCommand;

        #endregion

        #region Properties

        /// <summary>
        /// Init sets this to the same instance as _deviceCollection, so bound views see its later
        /// Clear and Add calls through collection notifications; the setter itself raises no
        /// property change.
        /// </summary>
        public IEnumerable<IRecordModeDeviceViewModel> DeviceCollection { get; private set; }

        /// <summary>
        /// Flat list of every channel row from every device; Init rebuilds it and the record-folder
        /// handler searches it.
        /// </summary>
        public ObservableCollection<IRecordModeChannelViewModel> ChannelsCollection { get; set; }

		public ObservableCollection<IRecordModeDeviceViewModel> SelectedItems
		{
			get { return _selectedItems ;}
			set
			{
				_selectedItems = value;
				RaisePropertyChanged("SelectedItems");
			}
		}

	    public DelegateCommand SaveSettingsCommand
	    {
	        get
	        {
	            return _saveSettingsCommand
	                   ??
	                   (_saveSettingsCommand = new DelegateCommand(SaveSettings, CanExecuteSaveSettingsCommand));
	        }
	    }

	    /// <summary>
	    /// Walks all channel rows of all devices and returns true as soon as one has a changed
	    /// schedule or a changed recordable stream; with no devices it returns false.
	    /// </summary>
	    private bool CanExecuteSaveSettingsCommand()
	    {
            var channels = _deviceCollection.SelectMany(recordModeDeviceViewModel => recordModeDeviceViewModel.ChannelCollection);
	        return channels.Any(x => x.IsScheduleChanged || x.IsRecordableStreamChanged);
	    }

	    public IRecordModeChannelViewModel SelectedChannelViewModel
        {
            get { return _selectedChannelViewModel;  }
            set
            {
                // Null assignments are ignored, so the last non-null selection stays as the source
                // for CopyModeToAllChannels.
                if (value != null)
                {
                    _selectedChannelViewModel = value;
                }
                
            }
        }

	    #endregion

        #region Constructors


		public RecordModesViewModel(ISystemPerimeter systemPerimeter, IArchiveSettings archiveSettings, IRecordPlanner recordPlanner, IRepositoryManager repositoryManager)
		{
		    _systemPerimeter = systemPerimeter;
			_archiveSettings = archiveSettings;
			_recordPlanner = recordPlanner;
			_repositoryManager = repositoryManager;

			// Every change to the perimeter's collection reruns Init, which rebuilds all rows.
			_systemPerimeter.CollectionChanged += _systemPerimeter_DeviceCollectionChanged;

            ChannelsCollection = new ObservableCollection<IRecordModeChannelViewModel>();

            _archiveSettings.RecordFolderToChannelLinkChanged += ArchiveSettingsRecordFolderToChannelLinkChanged;

            // Init has to come after ChannelsCollection is created, because it clears and fills
            // that list.
            Init();
		}

	    private void ArchiveSettingsRecordFolderToChannelLinkChanged(object sender, BusinessLogic.Archive.RecordFolderEventArgs e)
	    {
            // Only added or replaced links carry a folder name to show; every other action leaves
            // the rows unchanged.
            if (e.Action != NotifyCollectionChangedAction.Add && e.Action != NotifyCollectionChangedAction.Replace)
            {
                return;
            }
	        // Rows are matched on the channel model id; a link for a channel with no row is
	        // skipped.
	        var channelViewModel = ChannelsCollection.FirstOrDefault(x => x.ChannelModel.Id == e.ChannelId);
            if (channelViewModel != null)
            {
                channelViewModel.RecordFolderName = e.RecordFolderName;
            }
	    }

	    /// <summary>
	    /// Leaves every dependency null and builds no rows, so DeviceCollection stays null.
	    /// </summary>
	    public RecordModesViewModel()
	    {
	    }

	    #endregion

        #region Methods

	    public void CopyChannelMode(IRecordModeChannelViewModel fromChannel, IEnumerable<IRecordModeChannelViewModel> toChannels)
        {
            // Except drops the source row from the targets, so it is not applied to itself; the
            // result is deferred and is evaluated by the loop below.
            toChannels = toChannels.Except(new List<IRecordModeChannelViewModel> { fromChannel });
            foreach (var toChannel in toChannels)
            {
                // If the source's CurrentSchedule is null, the helper falls back to each target's
                // own stored schedule instead of copying anything.
                SelectScheduleForChannelViewModel(toChannel, fromChannel.CurrentSchedule);
            }
        }

        public void CopyModeToAllChannels()
        {
            // ToList snapshots every channel across all devices; CopyChannelMode then removes the
            // selected channel from that list.
            var channels = _deviceCollection.SelectMany(recordModeDeviceViewModel => recordModeDeviceViewModel.ChannelCollection).ToList();
			CopyChannelMode(SelectedChannelViewModel, channels);
        }

		private void SaveSettings()
		{
            var changedChannelIds = new List<long>();
            var channels = _deviceCollection.SelectMany(recordModeDeviceViewModel => recordModeDeviceViewModel.ChannelCollection);
            foreach (var recordModeChannelViewModel in channels)
            {
                var schedule = _archiveSettings.ScheduleSettings.GetScheduleByChannelId(recordModeChannelViewModel.ChannelModel.Id);
                // The stored schedule is compared with the row's by reference; only channels that
                // differ are written, and their ids are collected.
                if (schedule != recordModeChannelViewModel.CurrentSchedule)
                {
                    _archiveSettings.ScheduleSettings.AddOrUpdate(recordModeChannelViewModel.Id, recordModeChannelViewModel.CurrentSchedule);
                    changedChannelIds.Add(recordModeChannelViewModel.Id);
                }
            }
            // The schedule settings are persisted once, after all rows are merged. Only then does
            // the planner rebuild the current day for the collected ids, which may be an empty
            // list.
            _repositoryManager.ScheduleSettingsRepository.Update(_archiveSettings.ScheduleSettings);
            _recordPlanner.InitializeDailySchedule(DateTime.Now, changedChannelIds);
            // The deferred query runs again here. Every channel, changed or not, applies its
            // stream edits and has its model saved.
            foreach (var recordModeChannelViewModel in channels)
            {
                recordModeChannelViewModel.ApplyRecordStreamChanges();
                _repositoryManager.ChannelRepository.Update(recordModeChannelViewModel.ChannelModel);
            }
            // Makes bound controls ask CanExecuteSaveSettingsCommand again once the save is done.
            SaveSettingsCommand.RaiseCanExecuteChanged();
		}

		private void Init()
		{
            // Init runs again on every perimeter change, so both collections are cleared first to
            // avoid duplicates, and the rows of the last build stop following the models.
            foreach (RecordModeDeviceViewModel recordModeDeviceViewModel in _deviceCollection)
                recordModeDeviceViewModel.Release();
            _deviceCollection.Clear();
            ChannelsCollection.Clear();
			// Each device model is wrapped together with the archive settings, and each of its
			// channel rows gets a schedule before it is added to ChannelsCollection.
			foreach (var recordModeDeviceViewModel in _systemPerimeter.DeviceCollection.Select(deviceModel => new RecordModeDeviceViewModel(deviceModel, _archiveSettings)))
			{
			    foreach (var recordModeChannelViewModel in recordModeDeviceViewModel.ChannelCollection)
			    {
			        SelectScheduleForChannelViewModel(recordModeChannelViewModel);
			        ChannelsCollection.Add(recordModeChannelViewModel);
			    }
				_deviceCollection.Add(recordModeDeviceViewModel);
			}
			DeviceCollection = _deviceCollection;
		}

	    private void _systemPerimeter_DeviceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	    {
	        Init();
	    }


        /// <summary>
        /// Without pSchedule, the channel's stored schedule is looked up. No schedule gives Stop
        /// with the first listed schedule. Id 1 gives Continuous and Id 2 gives Stop, both with the
        /// first listed schedule. Any other Id, for example 7, becomes SelectedSchedule with type
        /// Schedule.
        /// </summary>
        private void SelectScheduleForChannelViewModel(IRecordModeChannelViewModel channelViewModel, ISchedule pSchedule = null)
		{
            var schedule = pSchedule ?? _archiveSettings.ScheduleSettings.GetScheduleByChannelId(channelViewModel.Id);
            if (schedule == null)
            {
                channelViewModel.SelectedScheduleType = ScheduleType.Stop;
                channelViewModel.SelectedSchedule = channelViewModel.Schedules.FirstOrDefault();
                return;
            }
		    long scheduleId = schedule.Id;
		    if (scheduleId <= 2 && scheduleId >= 1)
		    {
                switch (scheduleId)
                {
                    case 1:
                        channelViewModel.SelectedSchedule = channelViewModel.Schedules.FirstOrDefault();
                        channelViewModel.SelectedScheduleType = ScheduleType.Continuous;
                        break;
                    case 2:
                        channelViewModel.SelectedSchedule = channelViewModel.Schedules.FirstOrDefault();
                        channelViewModel.SelectedScheduleType = ScheduleType.Stop;
                        break;
                }
                return;
            }
            channelViewModel.SelectedSchedule = schedule;
            channelViewModel.SelectedScheduleType = ScheduleType.Schedule;
		}

        #endregion
	}
}
