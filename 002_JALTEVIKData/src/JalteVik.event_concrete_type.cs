/*
 * Entity at the most specific level of the event type hierarchy: a name and a message format
 * string, belonging to one subtype and referenced by log rows.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class event_concrete_type
    {
        public event_concrete_type()
        {
            this.system_log = new HashSet<system_log>();
        }
    
        public long id { get; set; }
        public long event_subtype_id { get; set; }
        public string name { get; set; }
        public string message_string_format { get; set; }
    
        public virtual event_subtype event_subtype { get; set; }
        public virtual ICollection<system_log> system_log { get; set; }
    }
}
