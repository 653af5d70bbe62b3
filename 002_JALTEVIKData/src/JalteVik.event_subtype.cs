/*
 * Middle level of the event type hierarchy, belonging to one general type and owning its concrete
 * types; the collection starts empty, so a new subtype can take children.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class event_subtype
    {
        public event_subtype()
        {
            this.event_concrete_type = new HashSet<event_concrete_type>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
        public long event_general_type_id { get; set; }
    
        public virtual ICollection<event_concrete_type> event_concrete_type { get; set; }
        public virtual event_general_type event_general_type { get; set; }
    }
}
