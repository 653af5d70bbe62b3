/*
 * Supplies fixed sample data for the schedules editor: three named schedules, each holding one
 * Monday interval from 01:00 to 23:00. The constructor builds that data once and the properties
 * then return it. Most setters, commands and methods do nothing, so edits made against this class
 * change nothing.
 */
using System.Collections.ObjectModel;
using System;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{
	public class DesignSchedulesViewModel : ViewModelBase, ISchedulesViewModel
	{
		/// <summary>
		/// One daily schedule instance is handed to all three schedules, so a change made to it
		/// through one of them shows in the other two.
		/// </summary>
		private IDailySchedule _dailySchedule = new DailySchedule();

		private TimeSpan _startTime = new TimeSpan(1,0,0);
		private TimeSpan _stopTime = new TimeSpan(23,0,0);

		private ISchedule _schedule1 = new Schedule { Name = "Schedule1" };
		private ISchedule _schedule2 = new Schedule { Name = "Schedule2" };
		private ISchedule _schedule3 = new Schedule { Name = "HolidaySchedule" };

		public DesignSchedulesViewModel()
		{
            // Builds the single 01:00–23:00 interval, then attaches the same daily schedule to
            // Monday in each schedule; the other days keep whatever a new Schedule starts with.
            _dailySchedule.Add(new ScheduleInterval(_startTime, _stopTime));
			_schedule1.AddOrUpdateDayOfWeekDailySchedule(DayOfWeek.Monday, _dailySchedule);
			_schedule2.AddOrUpdateDayOfWeekDailySchedule(DayOfWeek.Monday, _dailySchedule);
			_schedule3.AddOrUpdateDayOfWeekDailySchedule(DayOfWeek.Monday, _dailySchedule);
		}

		public ObservableCollection<ISchedule> Schedules
		{
			get
			{

				// A new collection is built on every read, so items added to or removed from the
				// returned collection are gone on the next read, and bindings receive a different
				// collection object each time.
				return new ObservableCollection<ISchedule>
				{
					_schedule1,
					_schedule2,
					_schedule3
				};
			}
		}

		public ISchedule SelectedSchedule
		{
			// Always reports the first sample schedule; the empty setter discards whatever the
			// view selects.
			get { return _schedule1; }
			set { }
		}

		public IDailySchedule MondaySchedule { get; private set; }
		public IDailySchedule TuesdaySchedule { get; private set; }
		public IDailySchedule SundaySchedule { get; private set; }
		public IDailySchedule HolidaySchedule { get; private set; }

		public DelegateCommand AddIntervalCommand { get; private set; }
		public DelegateCommand DeleteIntervalCommand { get; private set; }

		public IScheduleInterval SelectedScheduleInterval { get; set; }

		public DelegateCommand SaveScheduleCommand { get; private set; }
		public DelegateCommand AddNewScheduleCommand { get; private set; }
		public DelegateCommand DeleteScheduleCommand { get; private set; }
		public DelegateCommand ResetSelectedDailyScheduleCommand { get; private set; }
		public DelegateCommand AddFullIntervalToSelectedScheduleCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleToAllDaysCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromMondayCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromTuesdayCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromWednesdayCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromThursdayCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromFridayCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromSaturdayCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromSundayCommand { get; private set; }
		public DelegateCommand CopySelectedDailyScheduleFromHolidayCommand { get; private set; }
		public void DeleteSchedule()
		{
		}

		public bool IsScheduleUsedInSystem(long scheduleId)
		{
			// Reports every schedule as unused, so any check that gates deletion on this result
			// always lets it through.
			return false;
		}

		public void DeleteScheduleById(long id)
		{
		}
		public bool IsTabSelected { get; set; }
		public DelegateCommand CopySelectedDailyScheduleToAllDaysAndHolidaysCommand { get; private set; }
		public void AddNewInterval()
		{
		}

		public IDailySchedule SelectedDailySchedule { get; set; }
		public IDailySchedule WednesdaySchedule { get; private set; }
		public IDailySchedule ThursdaySchedule { get; private set; }
		public IDailySchedule FridaySchedule { get; private set; }
		public IDailySchedule SaturdaySchedule { get; private set; }
		public void Refresh()
		{
		}
	}
}
