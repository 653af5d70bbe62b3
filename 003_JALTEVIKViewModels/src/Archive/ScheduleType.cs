/*
 * Three schedule kinds numbered from 1, so the default value 0 names none of them.
 */
namespace JALTEVIK.ViewModels.Archive
{
    public enum ScheduleType
    {
        Schedule = 1,
        Continuous = 2,
        Stop = 3
    }
}
