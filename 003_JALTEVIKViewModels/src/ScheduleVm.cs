/*
 * Wraps an ISchedule and exposes its name read-only; the name is read from the schedule on each
 * access, and no change notification is raised.
 */
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// Расписание, показанное по имени.
    /// </summary>
    public class ScheduleVm : IScheduleVm
    {
        public ScheduleVm(ISchedule schedule)
        {
            Schedule = schedule;
        }

        public ISchedule Schedule { get; private set; }

        public string Name
        {
            get { return Schedule.Name; }
        }
    }
}
