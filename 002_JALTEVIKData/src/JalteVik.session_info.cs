/*
 * Standalone entity holding a session's start time, last log time and nullable stop time.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class session_info
    {
        public long id { get; set; }
        public System.DateTime start_time { get; set; }
        public Nullable<System.DateTime> stop_time { get; set; }
        public System.DateTime last_log_time { get; set; }
    }
}
