/*
 * Entity holding recording and snapshot storage settings, with a default record folder id and its
 * record_folder navigation; each limit and its enabled flag, and each snapshot interval and its
 * count, are separate columns, and nothing in this class ties them together.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class archive_settings
    {
        public long id { get; set; }
        public long default_record_folder_id { get; set; }
        public string snap_shot_folder { get; set; }
        public bool is_parallel_record { get; set; }
        public string record_format { get; set; }
        public string file_name_format { get; set; }
        public bool is_recycle_record { get; set; }
        public long file_store_days_limit { get; set; }
        public bool file_store_days_limit_enabled { get; set; }
        public long package_size { get; set; }
        public long warn_threshold { get; set; }
        public long warn_threshold_percent { get; set; }
        /// <summary>
        /// These six values are nullable ints, so null means no value is stored, and code reading
        /// them must handle null before doing arithmetic.
        /// </summary>
        public Nullable<int> live_snap_itvl { get; set; }
        public Nullable<int> live_snap_cnt { get; set; }
        public Nullable<int> arch_snap_itvl { get; set; }
        public Nullable<int> arch_snap_cnt { get; set; }
        public Nullable<int> dev_snap_itvl { get; set; }
        public Nullable<int> dev_snap_cnt { get; set; }
    
        public virtual record_folder record_folder { get; set; }
    }
}
