/*
 * Entity linking a common alarm rule to one channel for motion detection.
 */
namespace JALTEVIK.Data
{
    public partial class motion_detection_rule
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public long channel_id { get; set; }
    
        public virtual channel channel { get; set; }
        public virtual common_alarm_rule common_alarm_rule { get; set; }
    }
}
