/*
 * Entity storing a user's last logged time, tied to a user through user_id.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class user_history
    {
        public long id { get; set; }
        public string user_id { get; set; }
        public System.DateTime last_logged { get; set; }
    
        public virtual user user { get; set; }
    }
}
