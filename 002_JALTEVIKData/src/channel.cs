/*
 * Entity for a channel on a device, holding its guid, name, number and recording stream type, and
 * linked to groups, schedules, alarm rules, events, record files, log rows, grid placements, RTSP
 * links and a record folder.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class channel
    {
        /// <summary>
        /// Each of the nine collections starts empty, so code can add to any of them on a new
        /// channel without a null check.
        /// </summary>
        public channel()
        {
            this.channel_groups = new HashSet<channel_group>();
            this.system_log = new HashSet<system_log>();
            this.grid_channel_corespondance = new HashSet<grid_channel_corespondance>();
            this.schedules = new HashSet<schedule>();
            this.motion_detection_rule = new HashSet<motion_detection_rule>();
            this.rule_reaction_with_record = new HashSet<rule_reaction_with_record>();
            this.events = new HashSet<@event>();
            this.record_file = new HashSet<record_file>();
            this.channel_rtsp = new HashSet<channel_rtsp>();
        }
    
        public long id { get; set; }
        public long device_id { get; set; }
        public string guid { get; set; }
        public string name { get; set; }
        public int channel_number { get; set; }
        /// <summary>
        /// rec_streamtype_id is a plain long, and this class has no stream_type navigation for it.
        /// </summary>
        public long rec_streamtype_id { get; set; }
    
        public virtual ICollection<channel_group> channel_groups { get; set; }
        public virtual ICollection<system_log> system_log { get; set; }
        public virtual ICollection<grid_channel_corespondance> grid_channel_corespondance { get; set; }
        public virtual ICollection<schedule> schedules { get; set; }
        public virtual ICollection<motion_detection_rule> motion_detection_rule { get; set; }
        public virtual ICollection<rule_reaction_with_record> rule_reaction_with_record { get; set; }
        public virtual ICollection<@event> events { get; set; }
        public virtual ICollection<record_file> record_file { get; set; }
        public virtual record_folder record_folder { get; set; }
        public virtual device device { get; set; }
        public virtual ICollection<channel_rtsp> channel_rtsp { get; set; }
    }
}
