/*
 * Lookup entity naming a kind of day, with the daily schedules that use it in a collection that
 * starts empty.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class day_type
    {
        public day_type()
        {
            this.daily_schedule = new HashSet<daily_schedule>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<daily_schedule> daily_schedule { get; set; }
    }
}
