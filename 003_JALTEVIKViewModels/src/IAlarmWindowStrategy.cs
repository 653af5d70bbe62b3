/*
 * Start and stop contract for an alarm window behaviour that receives events and raises
 * OnActionEvent.
 */
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.ViewModels
{
    public interface IAlarmWindowStrategy
    {
        void Start();
        void Stop();
        void ReceiveEvent();
        event AlarmWindowActionEventHandler OnActionEvent;
    }
}
