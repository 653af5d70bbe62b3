/*
 * Entity describing a connected device: vendor and type, network address, credentials, optional
 * proxy, removal state and alarm input count, with its channels, alarm input rules and log rows.
 */
namespace JALTEVIK.Data
{
    using System;
    using System.Collections.Generic;
    
    public partial class device
    {
        /// <summary>
        /// Collections start empty, so none is null on a new device.
        /// </summary>
        public device()
        {
            this.alarm_input_rule = new HashSet<alarm_input_rule>();
            this.channels = new HashSet<channel>();
            this.system_log = new HashSet<system_log>();
        }
    
        public long id { get; set; }
        public long vendor_id { get; set; }
        public long device_type_id { get; set; }
        public string guid { get; set; }
        public string name { get; set; }
        public string ip { get; set; }
        public long port { get; set; }
        public string mac { get; set; }
        public string login { get; set; }
        public string password { get; set; }
        /// <summary>
        /// Proxy type and port are nullable, so a device may carry no proxy settings; proxy_ip is a
        /// string and may also be null.
        /// </summary>
        public Nullable<long> proxy_type_id { get; set; }
        public string proxy_ip { get; set; }
        public Nullable<long> proxy_port { get; set; }
        /// <summary>
        /// Removal is stored as an int rather than a bool, next to the nullable removal_date.
        /// </summary>
        public int is_removed { get; set; }
        public Nullable<System.DateTime> addition_date { get; set; }
        public Nullable<System.DateTime> removal_date { get; set; }
        public string model_name { get; set; }
        public long alarm_in_port_num { get; set; }
    
        public virtual ICollection<alarm_input_rule> alarm_input_rule { get; set; }
        public virtual ICollection<channel> channels { get; set; }
        public virtual proxy_type proxy_type { get; set; }
        public virtual device_type device_type { get; set; }
        public virtual vendor vendor { get; set; }
        public virtual ICollection<system_log> system_log { get; set; }
    }
}
