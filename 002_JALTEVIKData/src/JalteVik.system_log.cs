/*
 * Log entry entity with a record_id, time, user name, message, and device and channel text fields,
 * plus navigations to its concrete event type, channel and device.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class system_log
    {
        public long record_id { get; set; }
        public long event_concrete_type_id { get; set; }
        public System.DateTime datetime { get; set; }
        public string username { get; set; }
        public string message { get; set; }
        public string device_txt { get; set; }
        public string channel_txt { get; set; }
    
        public virtual event_concrete_type event_concrete_type { get; set; }
        public virtual channel channel { get; set; }
        public virtual device device { get; set; }
    }
}
