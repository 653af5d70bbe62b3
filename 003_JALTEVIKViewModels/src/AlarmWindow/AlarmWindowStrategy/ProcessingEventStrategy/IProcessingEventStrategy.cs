/*
 * Declares a single-method strategy contract that takes one AlarmEventArgs to process.
 */
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels.AlarmWindow.AlarmWindowStrategy.ProcessingEventStrategy
{
    public interface IProcessingEventStrategy
    {
        void ProcessAlarmEvent(AlarmEventArgs alarmEventArgs);
    }
}
