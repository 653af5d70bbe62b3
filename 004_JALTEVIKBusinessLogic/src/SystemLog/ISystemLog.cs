using System;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic.SystemLog
{
    /// <summary>
    /// The system log: every record is stored in system_log and announced through LogEvent.
    /// </summary>
    public interface ISystemLog
    {
        /// <summary>
        /// Stores a record whose message is the concrete type's message format filled with args;
        /// the device and channel, when given, are linked and their names kept with the record.
        /// </summary>
        void AddLogRecord(DateTime dateTime, SystemLogEventTypes eventType, string userName, string[] args,
                          IDevice device = null, IChannel channel = null);

        event EventHandler<LogIssueEventArgs> LogEvent;
    }
}
