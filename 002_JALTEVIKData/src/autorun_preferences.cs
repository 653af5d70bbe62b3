/*
 * Entity holding two long flags for autorun and autologin, tied to one user.
 */
namespace JALTEVIK.Data
{
    public partial class autorun_preferences
    {
        public long id { get; set; }
        public long is_autorun_checked { get; set; }
        public long is_autologin_checked { get; set; }
    
        public virtual user user { get; set; }
    }
}
