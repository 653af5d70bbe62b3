/*
 * Entity joining a schedule to a day type and holding that day's time intervals; the collection
 * starts empty, so intervals can be added before saving.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class daily_schedule
    {
        public daily_schedule()
        {
            this.schedule_interval = new HashSet<schedule_interval>();
        }
    
        public long id { get; set; }
        public long schedule_id { get; set; }
        public long day_type_id { get; set; }
    
        public virtual day_type day_type { get; set; }
        public virtual schedule schedule { get; set; }
        public virtual ICollection<schedule_interval> schedule_interval { get; set; }
    }
}
