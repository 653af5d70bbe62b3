/*
 * Edits the schedule and daily schedule currently selected in a shared ISchedulesViewModel,
 * reading and writing both through that object rather than keeping copies of its own.
 * Initialization works out, by reference, which of the seven weekday schedules is selected, and
 * sets the title and the copy-from mode tied to that day; any other daily schedule is treated as
 * the holiday one. Apply is enabled only while both selections exist. It runs the action chosen in
 * ScheduleCopyMode, then refreshes the shared view model and raises OnApply.
 */
using System;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{
	public class SchedulesCopyViewModel : ViewModelBase, ISchedulesCopyViewModel
	{
		#region Constants

		/// <summary>
		/// Bounds of the full-day interval that AddFullintervalToSelectedSchedule inserts: 00:00:00
		/// to 23:59:59, the last whole second of the day.
		/// </summary>
		private readonly TimeSpan _defaultStart = new TimeSpan(0, 0, 0);
		private readonly TimeSpan _defaultStop = new TimeSpan(23,59,59);

		#endregion

		#region Fields

		/// <summary>
		/// Owner of the selections; every property and copy method below acts on its current
		/// SelectedSchedule and SelectedDailySchedule.
		/// </summary>
		private readonly ISchedulesViewModel _schedulesViewModel;
        private string _title = string.Empty;

		private DelegateCommand _applyCommand;

	    #endregion

        #region Events

        /// <summary>
        /// Raised after every Apply, even when the mode matched no case.
        /// </summary>
        public event EventHandler OnApply;

		#endregion

		#region Properties

		public string Title
		{
			get { return _title; }
			set
			{
				_title = value;
				RaisePropertyChanged("Title");
			}
		}

		/// <summary>
		/// Chooses what Apply does; setting it raises no property change.
		/// </summary>
		public ScheduleCopy ScheduleCopyMode { get; set; }

		public DelegateCommand ApplyCommand
		{
			get { return _applyCommand ?? (_applyCommand = new DelegateCommand(Apply, CanApply)); }
		}

		/// <summary>
		/// Passes straight through to the shared view model, so a write here changes that model's
		/// selection too.
		/// </summary>
		private IDailySchedule SelectedDailySchedule
		{
			get { return _schedulesViewModel.SelectedDailySchedule;  }
			set { _schedulesViewModel.SelectedDailySchedule = value; }
		}

		public ISchedule SelectedSchedule
		{
			get { return _schedulesViewModel.SelectedSchedule; }
			set { _schedulesViewModel.SelectedSchedule = value; }
		}

        
        ScheduleCopy _hideScheduleCopyMode;
        /// <summary>
        /// Initialization sets this to the copy-from mode of the selected day; for example, Tuesday
        /// gives CopySelectedDailyScheduleFromTuesday.
        /// </summary>
        public ScheduleCopy HideScheduleCopyMode 
        {
            get { return _hideScheduleCopyMode; }
            set
            {
                _hideScheduleCopyMode = value;
                RaisePropertyChanged("HideScheduleCopyMode");
            }
        }

		#endregion

		#region Constructors

		public SchedulesCopyViewModel(ISchedulesViewModel schedulesViewModel)
		{
			_schedulesViewModel = schedulesViewModel;
		}

		#endregion

	    #region Methods

	    public void Initialization()
	    {
            // With nothing selected, the title and hidden mode keep their earlier values.
            if(_schedulesViewModel.SelectedDailySchedule != null)
            {
                // == on interface types compares references, so a day matches only when the
                // selection is that very daily schedule object.
                if (_schedulesViewModel.SelectedDailySchedule == _schedulesViewModel.MondaySchedule)
                {
                    Title = Resources.ScheduleMonday;
                    HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromMonday;
                    return;
                }
                if (_schedulesViewModel.SelectedDailySchedule == _schedulesViewModel.TuesdaySchedule)
                {
                    Title = Resources.ScheduleTuesday;
                    HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromTuesday;
                    return;
                }
                if (_schedulesViewModel.SelectedDailySchedule == _schedulesViewModel.WednesdaySchedule)
                {
                    Title = Resources.ScheduleWednesday;
                    HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromWednesday;
                    return;
                }
                if (_schedulesViewModel.SelectedDailySchedule == _schedulesViewModel.ThursdaySchedule)
                {
                    Title = Resources.ScheduleThursday;
                    HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromThursday;
                    return;
                }
                if (_schedulesViewModel.SelectedDailySchedule == _schedulesViewModel.FridaySchedule)
                {
                    Title = Resources.ScheduleFriday;
                    HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromFriday;
                    return;
                }
                if (_schedulesViewModel.SelectedDailySchedule == _schedulesViewModel.SaturdaySchedule)
                {
                    Title = Resources.ScheduleSaturday;
                    HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromSaturday;
                    return;
                }
                if (_schedulesViewModel.SelectedDailySchedule == _schedulesViewModel.SundaySchedule)
                {
                    Title = Resources.ScheduleSunday;
                    HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromSunday;
                    return;
                }
                // A selection that is none of the seven day objects falls through to here and is
                // taken as the holiday schedule.
                Title = Resources.ScheduleHoliday;
                HideScheduleCopyMode = ScheduleCopy.CopySelectedDailyScheduleFromHoliday;
            }
	    }

        private bool CanApply()
        {
            // Both selections are required, since the copy methods dereference SelectedSchedule,
            // SelectedDailySchedule or both.
            return SelectedDailySchedule != null && SelectedSchedule != null;
        }

        private void Apply()
		{
			// A mode with no case here changes nothing, but Refresh and OnApply below still run.
			switch (ScheduleCopyMode)
			{
				case ScheduleCopy.AddFullIntervalToSelectedSchedule:
					AddFullintervalToSelectedSchedule();
					break;

				case ScheduleCopy.CopySelectedDailyScheduleFromFriday:
					CopySelectedDailyScheduleFromDay(DayOfWeek.Friday);
					break;

				case ScheduleCopy.CopySelectedDailyScheduleFromMonday:
					CopySelectedDailyScheduleFromDay(DayOfWeek.Monday);
					break;

				case ScheduleCopy.CopySelectedDailyScheduleFromSaturday:
					CopySelectedDailyScheduleFromDay(DayOfWeek.Saturday);
					break;

				case ScheduleCopy.CopySelectedDailyScheduleFromSunday:
					CopySelectedDailyScheduleFromDay(DayOfWeek.Sunday);
					break;

				case ScheduleCopy.CopySelectedDailyScheduleFromThursday:
					CopySelectedDailyScheduleFromDay(DayOfWeek.Thursday);
					break;

				case ScheduleCopy.CopySelectedDailyScheduleFromTuesday:
					CopySelectedDailyScheduleFromDay(DayOfWeek.Tuesday);
					break;

				case ScheduleCopy.CopySelectedDailyScheduleFromWednesday:
					CopySelectedDailyScheduleFromDay(DayOfWeek.Wednesday);
					break;

				case ScheduleCopy.CopySelectedDailyScheduleToAllDays:
					CopySelectedDailyScheduleToAllDays();
					break;

				case ScheduleCopy.CopySelectedDailyScheduleToAllDaysAndHolidays:
					CopySelectedDailyScheduleToAllDaysAndHolidays();
					break;

				case ScheduleCopy.ResetSelectedDailySchedule:
					ResetSelectedDailySchedule();
					break;

                case ScheduleCopy.CopySelectedDailyScheduleFromHoliday:
                    CopySelectedDailyScheduleFromHoliday();
                    break;
			}
            _schedulesViewModel.Refresh();
			if(OnApply != null)
			{
				OnApply(this, new EventArgs());
			}
		}

		private void CopySelectedDailyScheduleToAllDaysAndHolidays()
		{
			if(SelectedDailySchedule == null)
				return;

			CopyDailyScheduleToAllDays();
			// A field copy, as for the weekdays, so the holiday keeps a plan of its own.
			SelectedSchedule.HolidaySchedule.CopyDailyScheduleFields(SelectedDailySchedule);
		}

		private void AddFullintervalToSelectedSchedule()
		{
			if(SelectedDailySchedule == null)
				return;

		    // Existing intervals are cleared first, so the day ends with exactly one interval,
		    // 00:00:00 to 23:59:59.
		    SelectedDailySchedule.RemoveAll();
		    SelectedDailySchedule.Add(new ScheduleInterval(_defaultStart, _defaultStop));
		}

		private void CopySelectedDailyScheduleToAllDays()
		{
			if(SelectedDailySchedule == null)
				return;

			CopyDailyScheduleToAllDays();
		}

		private void ResetSelectedDailySchedule()
		{
			if(SelectedDailySchedule == null)
				return;

			// Leaves the selected day with no intervals.
			SelectedDailySchedule.RemoveAll();
		}

		/// <summary>
		/// Fills all seven weekday schedules from the selection, including the selected one itself
		/// when it is a weekday; the holiday schedule is left alone.
		/// </summary>
		private void CopyDailyScheduleToAllDays()
		{
			CopySelectedDailyScheduleToDay(DayOfWeek.Monday);
			CopySelectedDailyScheduleToDay(DayOfWeek.Tuesday);
			CopySelectedDailyScheduleToDay(DayOfWeek.Wednesday);
			CopySelectedDailyScheduleToDay(DayOfWeek.Thursday);
			CopySelectedDailyScheduleToDay(DayOfWeek.Friday);
			CopySelectedDailyScheduleToDay(DayOfWeek.Saturday);
			CopySelectedDailyScheduleToDay(DayOfWeek.Sunday);
		}

		/// <summary>
		/// Looks up the target day in SelectedSchedule and calls CopyDailyScheduleFields on it,
		/// with the selection as the argument.
		/// </summary>
		private void CopySelectedDailyScheduleToDay(DayOfWeek dayOfWeek)
		{
			var schedule = SelectedSchedule.GetDailyScheduleByDayOfWeek(dayOfWeek);
		    schedule.CopyDailyScheduleFields(SelectedDailySchedule);
		}

		private void CopySelectedDailyScheduleFromDay(DayOfWeek dayOfWeek)
		{
		    // The roles are swapped compared with CopySelectedDailyScheduleToDay: the selected
		    // daily schedule receives the call, and the given day's schedule is the argument.
		    SelectedDailySchedule.CopyDailyScheduleFields(SelectedSchedule.GetDailyScheduleByDayOfWeek(dayOfWeek));
		}

		private void CopySelectedDailyScheduleFromHoliday()
		{
		    // Works like the day copy, with SelectedSchedule.HolidaySchedule as the argument.
		    SelectedDailySchedule.CopyDailyScheduleFields(SelectedSchedule.HolidaySchedule);
		}

	    #endregion
    }
}
