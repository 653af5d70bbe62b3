namespace JALTEVIK.Data
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class JalteVikEntities : DbContext
    {
        public JalteVikEntities()
            : base("name=JalteVikEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<event_concrete_type> event_concrete_type { get; set; }
        public virtual DbSet<event_general_type> event_general_type { get; set; }
        public virtual DbSet<event_subtype> event_subtype { get; set; }
        public virtual DbSet<channel> channels { get; set; }
        public virtual DbSet<device_type> device_type { get; set; }
        public virtual DbSet<proxy_type> proxy_type { get; set; }
        public virtual DbSet<vendor> vendors { get; set; }
        public virtual DbSet<channel_group> channel_group { get; set; }
        public virtual DbSet<system_log> system_log { get; set; }
        public virtual DbSet<grid_channel_corespondance> grid_channel_corespondance { get; set; }
        public virtual DbSet<grid_scheme> grid_scheme { get; set; }
        public virtual DbSet<stream_type> stream_type { get; set; }
        public virtual DbSet<system_log_view> system_log_view { get; set; }
        public virtual DbSet<event_type> event_type { get; set; }
        public virtual DbSet<schedule> schedules { get; set; }
        public virtual DbSet<alarm_input_rule> alarm_input_rule { get; set; }
        public virtual DbSet<common_alarm_rule> common_alarm_rule { get; set; }
        public virtual DbSet<motion_detection_rule> motion_detection_rule { get; set; }
        public virtual DbSet<rule_reaction_with_record> rule_reaction_with_record { get; set; }
        public virtual DbSet<@event> events { get; set; }
        public virtual DbSet<role> roles { get; set; }
        public virtual DbSet<user> users { get; set; }
        public virtual DbSet<session_info> session_info { get; set; }
        public virtual DbSet<surv_grid> surv_grid { get; set; }
        public virtual DbSet<record_file> record_file { get; set; }
        public virtual DbSet<window_properties> window_properties { get; set; }
        public virtual DbSet<daily_schedule> daily_schedule { get; set; }
        public virtual DbSet<day_type> day_type { get; set; }
        public virtual DbSet<holiday_date> holiday_date { get; set; }
        public virtual DbSet<schedule_interval> schedule_interval { get; set; }
        public virtual DbSet<archive_settings> archive_settings { get; set; }
        public virtual DbSet<record_folder> record_folder { get; set; }
        public virtual DbSet<device> devices { get; set; }
        public virtual DbSet<common_alarm_rule_status> common_alarm_rule_status { get; set; }
        public virtual DbSet<channel_rtsp> channel_rtsp { get; set; }
        public virtual DbSet<setting> settings { get; set; }
        public virtual DbSet<passwords_for_authentication> passwords_for_authentication { get; set; }
        public virtual DbSet<autorun_preferences> autorun_preferences { get; set; }
        public virtual DbSet<alarm_external> alarm_external { get; set; }
        public virtual DbSet<user_history> user_history { get; set; }
        public virtual DbSet<marker> markers { get; set; }
    }
}
