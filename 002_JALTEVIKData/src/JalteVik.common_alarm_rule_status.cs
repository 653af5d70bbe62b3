/*
 * Lookup entity naming a status; its collection lists the alarm rules that refer to it and starts
 * empty on construction.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class common_alarm_rule_status
    {
        public common_alarm_rule_status()
        {
            this.common_alarm_rule = new HashSet<common_alarm_rule>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<common_alarm_rule> common_alarm_rule { get; set; }
    }
}
