/*
 * Lookup entity naming a proxy type, with the devices that use it in a collection that starts
 * empty.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class proxy_type
    {
        public proxy_type()
        {
            this.devices = new HashSet<device>();
        }
    
        public long id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<device> devices { get; set; }
    }
}
