/*
 * Entity storing a window's position, size, type id and state as longs, tied to one surveillance
 * grid.
 */
namespace JALTEVIK.Data
{
    public partial class window_properties
    {
        public long id { get; set; }
        public long left { get; set; }
        public long top { get; set; }
        public long width { get; set; }
        public long height { get; set; }
        public long surv_grid_id { get; set; }
        public long window_type_id { get; set; }
        public long window_state { get; set; }
    
        public virtual surv_grid surv_grid { get; set; }
    }
}
