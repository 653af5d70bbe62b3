/*
 * View model contract exposing only a read-only schedule name.
 */
namespace JALTEVIK.ViewModels
{
    public interface IScheduleVm : IViewModelBase
    {
        string Name { get; }
    }
}
