/*
 * Alarm window strategy that adds a TimeBeforeAction event to the base start, stop and receive
 * contract.
 */
using JALTEVIK.ViewModels.AlarmRules;
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.ViewModels
{
    public interface IOnNewEventsStrategy : IAlarmWindowStrategy
    {
        event AlarmWindowTimeBeforeActionEventHandler TimeBeforeAction;
    }
}
