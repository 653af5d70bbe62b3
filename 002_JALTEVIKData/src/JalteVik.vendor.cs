/*
 * Lookup entity naming a vendor, with its devices in a collection that starts empty.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class vendor
    {
        public vendor()
        {
            this.devices = new HashSet<device>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<device> devices { get; set; }
    }
}
