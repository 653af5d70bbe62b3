using System;
using Entities.DeviceOriented;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.SystemLog
{
    public class SystemLogService : ISystemLog
    {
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
            if (handler != null)
                handler(this, new LogIssueEventArgs(eventType));
        }
    }
}
