/*
 * Entity naming a grid layout whose scheme is stored as a raw byte array, together with the grids
 * that use it.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class grid_scheme
    {
        public grid_scheme()
        {
            this.surv_grid = new HashSet<surv_grid>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
        public byte[] scheme { get; set; }
    
        public virtual ICollection<surv_grid> surv_grid { get; set; }
    }
}
