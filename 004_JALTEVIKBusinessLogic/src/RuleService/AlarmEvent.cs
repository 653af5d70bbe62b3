using System;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// One alarm as the alarm window and the live-view cells keep it: its source and whether it still lasts.
    /// </summary>
    public class AlarmEvent
    {
        public Guid Id { get; set; }
        public AlarmEventTypes AlarmEventType { get; set; }
        public IDevice Device { get; set; }
        public IChannel Channel { get; set; }
        public int? AlarmInputNumber { get; set; }
        public DateTime StartTime { get; set; }
        public bool IsActive { get; set; }
        public string AdditionalInfo { get; set; }
    }
}
