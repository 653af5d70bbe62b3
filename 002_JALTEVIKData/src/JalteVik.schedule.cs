/*
 * Entity for a named schedule with a permanent flag, referenced by channels and alarm rules and
 * holding its per-day schedules and holiday dates.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class schedule
    {
        /// <summary>
        /// All four collections start empty, so none is null on a new schedule.
        /// </summary>
        public schedule()
        {
            this.channels = new HashSet<channel>();
            this.common_alarm_rule = new HashSet<common_alarm_rule>();
            this.daily_schedule = new HashSet<daily_schedule>();
            this.holiday_date = new HashSet<holiday_date>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
        public bool is_permanent { get; set; }
    
        public virtual ICollection<channel> channels { get; set; }
        public virtual ICollection<common_alarm_rule> common_alarm_rule { get; set; }
        public virtual ICollection<daily_schedule> daily_schedule { get; set; }
        public virtual ICollection<holiday_date> holiday_date { get; set; }
    }
}
