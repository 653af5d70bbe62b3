/*
 * Edits the recording schedules that users may change. The constructor copies every non-permanent
 * schedule from the archive settings into an observable list, and the editor works on those
 * copies. Saving writes each copy back into its stored schedule, persists it, re-plans recording
 * from the current time and refreshes the settings' copied schedules. Selecting a schedule raises
 * notifications for every per-day view and records whether other schedules already differ from
 * storage; the save command's enable check combines that flag with the selected schedule's own
 * state. Commands are created on first read and reused after that.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{
	public class SchedulesViewModel : ViewModelBase, ISchedulesViewModel
	{
		/// <summary>
		/// Source of the stored schedules, and the target of save, add and delete.
		/// </summary>
		private readonly IArchiveSettings _archiveSettings;
		private readonly IRecordPlanner _recordPlanner;
		private readonly IRuleService _ruleService;
		/// <summary>
		/// Holds clones rather than the stored objects, so edits stay local until SaveSchedule
		/// copies them back.
		/// </summary>
		private readonly ObservableCollection<ISchedule> _schedules = new ObservableCollection<ISchedule>();

		private readonly TimeSpan _defaultStart = new TimeSpan(0, 0, 0);
		/// <summary>
		/// New intervals span the whole day, from 00:00:00 to 23:59:59.
		/// </summary>
		private readonly TimeSpan _defaultStop = new TimeSpan(23, 59, 59);
		private ISchedule _selectedSchedule;
		private DelegateCommand _addIntervalCommand;
		private DelegateCommand _deleteIntervalCommand;
		private DelegateCommand _saveScheduleCommand;
		private DelegateCommand _addNewScheduleCommand;
		private DelegateCommand _deleteScheduleCommand;

		/// <summary>
		/// Set by the SelectedSchedule setter and cleared after a save;
		/// CanExecuteSaveScheduleCommand reads it.
		/// </summary>
		private bool _schedulesChanged;


		public SchedulesViewModel(IArchiveSettings archiveSettings, IRecordPlanner recordPlanner, IRuleService ruleService)
		{
			_archiveSettings = archiveSettings;
			_recordPlanner = recordPlanner;
			_ruleService = ruleService;

			// get rid of permanent schedules because they can't be changed
			foreach (var schedule in _archiveSettings.ScheduleSettings.Schedules.Where(s => !s.IsPermanent))
			{
				_schedules.Add((ISchedule) schedule.Clone());
			}

			// Assigning through the property rather than the field raises the notifications and
			// computes _schedulesChanged. When there are no editable schedules, the selection is
			// null.
			SelectedSchedule = Schedules.FirstOrDefault();
		}

		public ObservableCollection<ISchedule> Schedules
		{
			get { return _schedules; }
		}

		/// <summary>
		/// Set by the view and not tied to SelectedSchedule; changing the selected schedule does
		/// not clear it.
		/// </summary>
		public IDailySchedule SelectedDailySchedule { get; set; }
		public IScheduleInterval SelectedScheduleInterval { get; set; }

		public ISchedule SelectedSchedule
		{
			get { return _selectedSchedule; }
			set
			{
				_selectedSchedule = value;
				RaisePropertyChanged("SelectedSchedule");
				RaisePropertyChanged("SelectedDailySchedule");
				RaisePropertyChanged("MondaySchedule");
				RaisePropertyChanged("TuesdaySchedule");
				RaisePropertyChanged("WednesdaySchedule");
				RaisePropertyChanged("ThursdaySchedule");
				RaisePropertyChanged("FridaySchedule");
				RaisePropertyChanged("SaturdaySchedule");
				RaisePropertyChanged("SundaySchedule");
				RaisePropertyChanged("HolidaySchedule");
				// Records whether any schedule other than the new selection (any at all when none is
				// selected) differs from storage, so switching selection keeps the save command
				// enabled for edits made to the previously selected one.
				_schedulesChanged =
					_archiveSettings.ScheduleSettings.CheckScheduleChanges(
						Schedules.Select(x => x).Where(y => y.Id != SelectedSchedule?.Id));
			}
		}

		public bool IsTabSelected { get; set; }

		public DelegateCommand AddIntervalCommand
		{
			// Each command getter builds its command on the first read and returns that same
			// instance afterwards.
			get { return _addIntervalCommand ?? (_addIntervalCommand = new DelegateCommand(Addinterval, CanExecuteAddintervalCommand)); }
		}

		public DelegateCommand DeleteIntervalCommand
		{
			get { return _deleteIntervalCommand ?? (_deleteIntervalCommand = new DelegateCommand(DeleteInterval, CanExecuteDeleteIntervalCommand)); }
		}

		public DelegateCommand SaveScheduleCommand
		{
			get { return _saveScheduleCommand ?? (_saveScheduleCommand = new DelegateCommand(SaveSchedule, CanExecuteSaveScheduleCommand)); }
		}

		public DelegateCommand AddNewScheduleCommand
		{
			get { return _addNewScheduleCommand ?? (_addNewScheduleCommand = new DelegateCommand(AddNewSchedule, CanExecuteAddNewScheduleCommand)); }
		}

		public DelegateCommand DeleteScheduleCommand
		{
			get { return _deleteScheduleCommand ?? (_deleteScheduleCommand = new DelegateCommand(DeleteSchedule, CanExecuteDeleteScheduleCommand)); }
		}

		public bool IsScheduleUsedInSystem(long scheduleId)
		{
			// A schedule counts as used when any rule references it or any channel is assigned to
			// it. The rule service is asked first, and the channel lookup runs only when it
			// returns false.
			return _ruleService.IsScheduleUsedInRules(scheduleId) || _archiveSettings.ScheduleSettings.GetChannelsIdsForScheduleId(scheduleId).Any();
		}

		public void DeleteSchedule()
		{
			// Acts on the current selection and removes the schedule from storage before removing
			// it from the local list; through the command, CanExecuteDeleteScheduleCommand
			// requires a selection.
			_archiveSettings.ScheduleSettings.RemoveScheduleById(SelectedSchedule.Id);
			Schedules.Remove(SelectedSchedule);
			RaisePropertyChanged("Schedules");
			// The channels that recorded by it are planned again (without it).
			_recordPlanner.InitializeDailySchedule(DateTime.Now);
			_archiveSettings.ScheduleSettings.RefreshCopiedSchedules();
		}

		public void DeleteScheduleById(long id)
		{
			// First throws InvalidOperationException when no listed schedule has this id, before
			// storage is touched. Unlike DeleteSchedule, this does not re-plan recording or
			// refresh copied schedules.
			var scheduleToDelete = Schedules.First(s => s.Id == id);
			_archiveSettings.ScheduleSettings.RemoveScheduleById(id);
			Schedules.Remove(scheduleToDelete);
			RaisePropertyChanged("Schedules");
		}

		/// <summary>
		/// Each day property returns null while nothing is selected, and otherwise returns the
		/// selected schedule's daily schedule for that day. HolidaySchedule reads the schedule's
		/// holiday entry instead of a weekday.
		/// </summary>
		public IDailySchedule MondaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.GetDailyScheduleByDayOfWeek(DayOfWeek.Monday);
			}
		}

		public IDailySchedule TuesdaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.GetDailyScheduleByDayOfWeek(DayOfWeek.Tuesday);
			}
		}

		public IDailySchedule WednesdaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.GetDailyScheduleByDayOfWeek(DayOfWeek.Wednesday);
			}
		}

		public IDailySchedule ThursdaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.GetDailyScheduleByDayOfWeek(DayOfWeek.Thursday);
			}
		}

		public IDailySchedule FridaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.GetDailyScheduleByDayOfWeek(DayOfWeek.Friday);
			}
		}

		public IDailySchedule SaturdaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.GetDailyScheduleByDayOfWeek(DayOfWeek.Saturday);
			}
		}

		public IDailySchedule SundaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.GetDailyScheduleByDayOfWeek(DayOfWeek.Sunday);
			}
		}

		public IDailySchedule HolidaySchedule
		{
			get
			{
				if (_selectedSchedule == null)
				{
					return null;
				}
				return _selectedSchedule.HolidaySchedule;
			}
		}

		private bool CanExecuteAddintervalCommand()
		{
			// The add command is enabled only when both a schedule and a day are selected.
			if (SelectedDailySchedule != null && SelectedSchedule != null)
			{
				return true;
			}
			return false;
		}

		private void Addinterval()
		{
			if (SelectedDailySchedule == null)
			{
				return;
			}
			// Adds a whole-day interval; merging with existing intervals happens only later, in
			// SaveSchedule. The day notifications then let the views show the new interval.
			SelectedDailySchedule.Add(new ScheduleInterval(_defaultStart, _defaultStop));
			AllDaysRaisePropertyChanged();
		}

		private bool CanExecuteDeleteIntervalCommand()
		{
			if (SelectedDailySchedule != null && SelectedSchedule != null && SelectedScheduleInterval != null)
			{
				return true;
			}
			return false;
		}

		private void DeleteInterval()
		{
			if (SelectedScheduleInterval != null)
			{
				SelectedDailySchedule.Remove(SelectedScheduleInterval);
			}
			// Cleared so the delete command's check fails until another interval is picked.
			SelectedScheduleInterval = null;
			AllDaysRaisePropertyChanged();
		}

		private bool CanExecuteSaveScheduleCommand()
		{
			// Saving is enabled only while the tab is shown, a non-permanent schedule is selected,
			// and no listed schedule is in an error state. It also needs either another schedule
			// to have had changes at selection time or the selected one to differ from storage
			// now.
			if (IsTabSelected)
			{
				if (SelectedSchedule != null && !SelectedSchedule.IsPermanent && Schedules.Any())
				{
					if (!Schedules.Any(x => x.IsInErrorState))
					{
						return _schedulesChanged || _archiveSettings.ScheduleSettings.CheckScheduleChanges(SelectedSchedule);
					}
				}
			}
			return false;
		}

		private void SaveSchedule()
		{
			foreach (var schedule in Schedules)
			{
				schedule.MergeIntervals();
				// First throws if the stored settings no longer hold a schedule with this id.
				var itemCopy = _archiveSettings.ScheduleSettings.Schedules.First(s => s.Id == schedule.Id);
				// Fields pass through a clone in both directions. The stored schedule receives a
				// clone of the edited one, and after the save the edited one receives a clone of
				// the stored one, so neither is handed the other object itself.
				itemCopy.CopyScheduleFields((ISchedule) schedule.Clone());
				_archiveSettings.ScheduleSettings.SaveSchedule(itemCopy);
				schedule.CopyScheduleFields((ISchedule) itemCopy.Clone());
			}

			AllDaysRaisePropertyChanged();

			// Recording is re-planned from now only after every schedule is saved, so the plan is
			// built once, on the final set.
			_recordPlanner.InitializeDailySchedule(DateTime.Now);
			_archiveSettings.ScheduleSettings.RefreshCopiedSchedules();
			// Reset last, so the save check depends only on the selected schedule until the
			// selection changes again.
			_schedulesChanged = false;
		}

		private bool CanExecuteAddNewScheduleCommand()
		{
			return true;
		}

		private void AddNewSchedule()
		{
			var newSchedule = new Schedule();
			// Picks the first free name. If the default name is taken, the suffixes " (1)", " (2)"
			// and so on are tried in order; for example, with the default name and its " (1)"
			// variant already present, the new schedule gets the " (2)" variant.
			if (Schedules.FirstOrDefault(s => s.Name == Resources.DefaultScheduleName) != null)
			{
				for (int i = 1; i < int.MaxValue; i++)
				{
					String scheduleName = Resources.DefaultScheduleName + " (" + i + ")";
					if (Schedules.FirstOrDefault(s => s.Name == scheduleName) == null)
					{
						newSchedule.Name = scheduleName;
						break;
					}
				}
			}
			else
			{
				newSchedule.Name = Resources.DefaultScheduleName;
			}

			// The same object goes into the local list and into storage, unlike the schedules
			// loaded in the constructor, which are clones.
			Schedules.Add(newSchedule);
			_archiveSettings.ScheduleSettings.AddSchedule(newSchedule);
			RaisePropertyChanged("Schedules");
			_archiveSettings.ScheduleSettings.RefreshCopiedSchedules();
		}

		private bool CanExecuteDeleteScheduleCommand()
		{
			return SelectedSchedule != null;
		}

		/// <summary>
		/// Raises only the per-day notifications; SelectedSchedule and SelectedDailySchedule are
		/// not announced again.
		/// </summary>
		private void AllDaysRaisePropertyChanged()
		{
			RaisePropertyChanged("MondaySchedule");
			RaisePropertyChanged("TuesdaySchedule");
			RaisePropertyChanged("WednesdaySchedule");
			RaisePropertyChanged("ThursdaySchedule");
			RaisePropertyChanged("FridaySchedule");
			RaisePropertyChanged("SaturdaySchedule");
			RaisePropertyChanged("SundaySchedule");
			RaisePropertyChanged("HolidaySchedule");
		}

		public void Refresh()
		{
			// Announces the day schedules again so bindings reread them, without changing any
			// data.
			AllDaysRaisePropertyChanged();
		}
	}
}
