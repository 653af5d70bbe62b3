/*
 * Entity row tying a common alarm rule to one device's alarm input, identified by device_id and
 * alarm_input_no.
 */
namespace JALTEVIK.Data
{
    public partial class alarm_input_rule
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public int alarm_input_no { get; set; }
        public long device_id { get; set; }
    
        public virtual common_alarm_rule common_alarm_rule { get; set; }
        public virtual device device { get; set; }
    }
}
