/*
 * Entity for a named surveillance grid built on a grid scheme, holding its channel placements and
 * window properties, with a flag marking system grids.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class surv_grid
    {
        /// <summary>
        /// Both collections start empty, so a new grid can be filled before saving.
        /// </summary>
        public surv_grid()
        {
            this.grid_channel_corespondance = new HashSet<grid_channel_corespondance>();
            this.window_properties = new HashSet<window_properties>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
        public long scheme_id { get; set; }
        public bool is_system_grid { get; set; }
    
        public virtual ICollection<grid_channel_corespondance> grid_channel_corespondance { get; set; }
        public virtual grid_scheme grid_scheme { get; set; }
        public virtual ICollection<window_properties> window_properties { get; set; }
    }
}
