/*
 * Event argument types for authorization results and for alarms. AlarmEventArgs holds what every
 * alarm shares: a fresh Id, its kind, a time stamp and whether it starts or ends. Each subclass
 * fixes the kind and adds its source: a channel for motion, a device and input number for alarm
 * inputs, or a rule Guid and source text for external alarms.
 */
using System;

namespace Entities.DeviceOriented
{
    public class AuthorizationCompletedEventArgs : EventArgs
    {
        public AuthorizationCompletedEventArgs(bool successful)
        {
            Successful = successful;
        }

        public bool Successful { get; private set; }
    }

    /// <summary>
    /// Named by the integration-client device's contract; devices report status through
    /// PropertyChanged("Status").
    /// </summary>
    public class DeviceStatusChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// An alarm a device reports: its start (IsActive) or its end.
    /// </summary>
    public class AlarmEventArgs : EventArgs
    {
        /// <summary>
        /// Protected, so an alarm is only built through one of the three subclasses, and each of
        /// them passes its own AlarmEventTypes value.
        /// </summary>
        protected AlarmEventArgs(AlarmEventTypes alarmEventType, bool isActive)
        {
            Id = Guid.NewGuid();
            AlarmEventType = alarmEventType;
            // Stamped in local time when the args object is created. A start and an end of the
            // same alarm therefore get different Id and DateTime values.
            DateTime = DateTime.Now;
            IsActive = isActive;
        }

        public Guid Id { get; private set; }
        public AlarmEventTypes AlarmEventType { get; private set; }
        public DateTime DateTime { get; private set; }
        public bool IsActive { get; private set; }
    }

    public class ChannelAlarmEventArgs : AlarmEventArgs
    {
        public ChannelAlarmEventArgs(IChannel channel, bool isActive)
            : base(AlarmEventTypes.MotionDetection, isActive)
        {
            Channel = channel;
        }

        public IChannel Channel { get; private set; }
    }

    public class DeviceAlarmInputEventArgs : AlarmEventArgs
    {
        public DeviceAlarmInputEventArgs(IDevice device, int alarmInputNumber, bool isActive)
            : base(AlarmEventTypes.AlarmInput, isActive)
        {
            Device = device;
            AlarmInputNumber = alarmInputNumber;
        }

        public IDevice Device { get; private set; }
        public int AlarmInputNumber { get; private set; }
    }

    /// <summary>
    /// An alarm an integration client sends for one of its external rules.
    /// </summary>
    public class ExternalClientAlarmEventArgs : AlarmEventArgs
    {
        public ExternalClientAlarmEventArgs(Guid alarmRuleGuid, string source, bool isActive)
            : base(AlarmEventTypes.External, isActive)
        {
            AlarmRuleGuid = alarmRuleGuid;
            Source = source;
        }

        public Guid AlarmRuleGuid { get; private set; }
        public string Source { get; private set; }
    }
}
