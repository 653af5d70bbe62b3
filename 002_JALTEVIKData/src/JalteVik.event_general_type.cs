/*
 * Top level of the event type hierarchy: a named general type owning its subtypes, which start as
 * an empty collection.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class event_general_type
    {
        public event_general_type()
        {
            this.event_subtype = new HashSet<event_subtype>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<event_subtype> event_subtype { get; set; }
    }
}
