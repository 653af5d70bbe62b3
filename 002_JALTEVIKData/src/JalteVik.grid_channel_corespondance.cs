/*
 * Entity placing a channel at a position in a surveillance grid, with a stream type and flags for
 * sound and aspect ratio.
 */
namespace JALTEVIK.Data
{
    public partial class grid_channel_corespondance
    {
        public long id { get; set; }
        public long grid_id { get; set; }
        public long channel_id { get; set; }
        public long grid_position { get; set; }
        public long stream_type_id { get; set; }
        /// <summary>
        /// Both flags are stored as ints, not bools.
        /// </summary>
        public int play_sound { get; set; }
        public int keep_aspect_ratio { get; set; }
    
        public virtual channel channel { get; set; }
        public virtual stream_type stream_type { get; set; }
        public virtual surv_grid surv_grid { get; set; }
    }
}
