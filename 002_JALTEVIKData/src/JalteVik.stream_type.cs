/*
 * Lookup entity naming a stream type, with the grid cells that use it in a collection that starts
 * empty.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class stream_type
    {
        public stream_type()
        {
            this.grid_channel_corespondance = new HashSet<grid_channel_corespondance>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<grid_channel_corespondance> grid_channel_corespondance { get; set; }
    }
}
