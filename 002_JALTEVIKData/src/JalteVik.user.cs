/*
 * Entity for a user account with a string id, user name, password hash, optional creation date and
 * comment, linked to roles, autorun preferences, external alarm links and login history.
 */
namespace JALTEVIK.Data
{
    using System;
    using System.Collections.Generic;
    
    public partial class user
    {
        /// <summary>
        /// Collections start empty, so a new user can be given roles and history before saving.
        /// </summary>
        public user()
        {
            this.roles = new HashSet<role>();
            this.autorun_preferences = new HashSet<autorun_preferences>();
            this.alarm_external = new HashSet<alarm_external>();
            this.user_history = new HashSet<user_history>();
        }
    
        public string id { get; set; }
        public string username { get; set; }
        public string password_hash { get; set; }
        public Nullable<System.DateTime> creation_date { get; set; }
        public string comment { get; set; }
    
        public virtual ICollection<role> roles { get; set; }
        public virtual ICollection<autorun_preferences> autorun_preferences { get; set; }
        public virtual ICollection<alarm_external> alarm_external { get; set; }
        public virtual ICollection<user_history> user_history { get; set; }
    }
}
