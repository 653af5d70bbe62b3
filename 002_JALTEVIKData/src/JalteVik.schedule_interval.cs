/*
 * Entity for one time span inside a daily schedule, with start and stop stored as full DateTime
 * values.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class schedule_interval
    {
        public long id { get; set; }
        public System.DateTime start_time { get; set; }
        public System.DateTime stop_time { get; set; }
        public long daily_schedule_id { get; set; }
    
        public virtual daily_schedule daily_schedule { get; set; }
    }
}
