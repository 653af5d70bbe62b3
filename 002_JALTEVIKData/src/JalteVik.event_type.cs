/*
 * Lookup entity naming an event type, with the events of that type in a collection that starts
 * empty.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class event_type
    {
        public event_type()
        {
            this.events = new HashSet<@event>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<@event> events { get; set; }
    }
}
