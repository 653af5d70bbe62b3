/*
 * Entity describing how an alarm rule reacts on a channel: an int duration, a recording flag and
 * an optional flag for showing it in the alarm window, all held as numbers.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class rule_reaction_with_record
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public long channel_id { get; set; }
        public int duration { get; set; }
        public Nullable<long> show_in_alarm_window { get; set; }
        public long is_recording { get; set; }
    
        public virtual channel channel { get; set; }
        public virtual common_alarm_rule common_alarm_rule { get; set; }
    }
}
