using System;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.SystemLog
{
    public class SystemLogService : ISystemLog
    {
        // LogEvent is raised on the thread the service was made on (the UI thread), through its context.
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly Thread _thread = Thread.CurrentThread;

        public event EventHandler<LogIssueEventArgs> LogEvent;

        public void AddLogRecord(DateTime dateTime, SystemLogEventTypes eventType, string userName, string[] args,
                                 IDevice device = null, IChannel channel = null)
        {
            using (var db = new JalteVikEntities())
            {
                var concreteType = db.event_concrete_type.Find((long)eventType);
                var format = concreteType.message_string_format ?? string.Empty;
                db.system_log.Add(new system_log
                {
                    event_concrete_type_id = concreteType.id,
                    datetime = dateTime,
                    username = userName,
                    message = args == null ? format : string.Format(format, args),
                    device_txt = device == null ? null : device.Name,
                    channel_txt = channel == null ? null : channel.Name,
                    device = device == null ? null : db.devices.Find(device.Id),
                    channel = channel == null ? null : db.channels.Find(channel.Id)
                });
                db.SaveChanges();
            }
            var handler = LogEvent;
            if (handler == null)
                return;
            if (_context == null || Thread.CurrentThread == _thread)
                handler(this, new LogIssueEventArgs(eventType));
            else
                _context.Post(state => handler(this, new LogIssueEventArgs(eventType)), null);
        }
    }
}
