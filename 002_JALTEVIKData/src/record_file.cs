/*
 * Entity for one recording file on a channel: path, start time, optional stop time, fps, encode
 * mode and vendor, linked to the events it covers; vendor here is a number, not a navigation.
 */
namespace JALTEVIK.Data
{
    using System;
    using System.Collections.Generic;
    
    public partial class record_file
    {
        public record_file()
        {
            this.events = new HashSet<@event>();
        }
    
        public long id { get; set; }
        public string path { get; set; }
        public System.DateTime start_record { get; set; }
        public Nullable<System.DateTime> stop_record { get; set; }
        public long channel_id { get; set; }
        public long fps { get; set; }
        public long encode_mode { get; set; }
        public long vendor { get; set; }
    
        public virtual channel channel { get; set; }
        public virtual ICollection<@event> events { get; set; }
    }
}
