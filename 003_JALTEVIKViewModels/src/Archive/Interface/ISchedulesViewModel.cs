/*
 * Declares the schedule editor contract: the schedule list and selected schedule, read-only daily
 * schedules, the selected day and interval, commands to add and delete intervals and schedules and
 * to save, a tab selection flag, and methods to delete, check usage by id, delete by id and
 * refresh.
 */
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive.Interface
{
    public interface ISchedulesViewModel
    {
        ObservableCollection<ISchedule> Schedules { get; }

        ISchedule SelectedSchedule { get; set; }

        /// <summary>
        /// Eight daily schedules are exposed in all: Monday through Sunday plus Holiday.
        /// </summary>
        IDailySchedule MondaySchedule { get; }
        IDailySchedule TuesdaySchedule { get; }

        IDailySchedule SelectedDailySchedule { get; set; }

        IDailySchedule WednesdaySchedule { get; }

        IDailySchedule ThursdaySchedule { get; }

        IDailySchedule FridaySchedule { get; }

        IDailySchedule SaturdaySchedule { get; }

        IDailySchedule SundaySchedule { get; }

        IDailySchedule HolidaySchedule { get; }

        DelegateCommand AddIntervalCommand { get; }

        DelegateCommand DeleteIntervalCommand { get; }

        IScheduleInterval SelectedScheduleInterval { get; set; }

        DelegateCommand SaveScheduleCommand { get; }

        DelegateCommand AddNewScheduleCommand { get; }

        DelegateCommand DeleteScheduleCommand { get; }

        void DeleteSchedule();
        bool IsScheduleUsedInSystem(long scheduleId);
        void DeleteScheduleById(long id);

        bool IsTabSelected { get; set; }

        void Refresh();
    }
}
