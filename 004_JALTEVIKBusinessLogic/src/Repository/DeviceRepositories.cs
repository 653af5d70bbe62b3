/*
 * Saves the editable fields of a device and of a channel back to their devices and channels rows,
 * each in its own context.
 */
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class DeviceRepository : IDeviceRepository
    {
        public void Update(IDevice device)
        {
            using (var db = new JalteVikEntities())
            {
                // Find returns null for an unknown Id, and the assignments then throw
                // NullReferenceException; the same holds in ChannelRepository.Update.
                var row = db.devices.Find(device.Id);
                row.name = device.Name;
                row.ip = device.IP;
                row.port = device.Port;
                row.login = device.UserName;
                row.password = device.Password;
                db.SaveChanges();
            }
        }
    }

    public class ChannelRepository : IChannelRepository
    {
        public void Update(IChannel channel)
        {
            using (var db = new JalteVikEntities())
            {
                var row = db.channels.Find(channel.Id);
                row.name = channel.Name;
                // Each enum value is the stream_type id, so Primary stores 1.
                row.rec_streamtype_id = (long)channel.RecordStreamType;
                db.SaveChanges();
            }
        }
    }
}
