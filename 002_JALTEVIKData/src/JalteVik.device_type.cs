/*
 * Lookup entity naming a device type, listing its devices in a collection that starts empty on
 * construction.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class device_type
    {
        public device_type()
        {
            this.devices = new HashSet<device>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<device> devices { get; set; }
    }
}
