/*
 * Entity row linking a user to a common alarm rule, with a guid string; both linked objects are
 * reachable through navigation properties.
 */
namespace JALTEVIK.Data
{
    public partial class alarm_external
    {
        public long id { get; set; }
        public long common_alarm_rule_id { get; set; }
        public string user_id { get; set; }
        public string guid { get; set; }
    
        public virtual user user { get; set; }
        public virtual common_alarm_rule common_alarm_rule { get; set; }
    }
}
