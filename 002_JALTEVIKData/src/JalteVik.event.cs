/*
 * Entity recording an event on a channel, with its type, start time, optional stop time and
 * external text, plus the record files linked to it; the @ prefix lets the C# keyword event serve
 * as the class name.
 */
namespace JALTEVIK.Data
{
    using System;
    using System.Collections.Generic;
    
    public partial class @event
    {
        public @event()
        {
            this.record_file = new HashSet<record_file>();
        }
    
        public long id { get; set; }
        public long channel_id { get; set; }
        public long event_type_id { get; set; }
        public System.DateTime start_time { get; set; }
        /// <summary>
        /// A null stop_time means no end time is stored.
        /// </summary>
        public Nullable<System.DateTime> stop_time { get; set; }
        public Nullable<bool> added_by_system { get; set; }
        public string external_event { get; set; }
    
        public virtual channel channel { get; set; }
        public virtual event_type event_type { get; set; }
        public virtual ICollection<record_file> record_file { get; set; }
    }
}
