namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// Marks the view models a window or screen shows.
    /// </summary>
    public interface IViewModelBase
    {
    }
}
