/*
 * Entity holding one date, optionally tied to a schedule through its nullable schedule id.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class holiday_date
    {
        public long id { get; set; }
        public Nullable<long> schedule_id { get; set; }
        public System.DateTime date { get; set; }
    
        public virtual schedule schedule { get; set; }
    }
}
