/*
 * Entity naming a role with a string id, linked to the users holding that role.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class role
    {
        public role()
        {
            this.users = new HashSet<user>();
        }
    
        public string id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<user> users { get; set; }
    }
}
