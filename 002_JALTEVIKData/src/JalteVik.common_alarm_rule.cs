/*
 * Entity at the centre of alarm configuration: a named rule with a schedule and a status, owning
 * its alarm input, motion detection, record reaction and external alarm rows.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class common_alarm_rule
    {
        /// <summary>
        /// All four collections start empty, so none of them is null on a new rule, and rows can be
        /// added in code before saving.
        /// </summary>
        public common_alarm_rule()
        {
            this.alarm_input_rule = new HashSet<alarm_input_rule>();
            this.motion_detection_rule = new HashSet<motion_detection_rule>();
            this.rule_reaction_with_record = new HashSet<rule_reaction_with_record>();
            this.alarm_external = new HashSet<alarm_external>();
        }
    
        public long id { get; set; }
        public long schedule_id { get; set; }
        public long common_alarm_rule_status_id { get; set; }
        /// <summary>
        /// Held as a long rather than a bool, so code reads it by comparing numbers.
        /// </summary>
        public long is_register_event { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<alarm_input_rule> alarm_input_rule { get; set; }
        public virtual schedule schedule { get; set; }
        public virtual ICollection<motion_detection_rule> motion_detection_rule { get; set; }
        public virtual ICollection<rule_reaction_with_record> rule_reaction_with_record { get; set; }
        public virtual common_alarm_rule_status common_alarm_rule_status { get; set; }
        public virtual ICollection<alarm_external> alarm_external { get; set; }
    }
}
