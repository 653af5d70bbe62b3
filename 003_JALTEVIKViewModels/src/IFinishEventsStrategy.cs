namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// What the alarm window does once the events have finished.
    /// </summary>
    public interface IFinishEventsStrategy : IAlarmWindowStrategy
    {
    }
}
