/*
 * Entity forming a tree of channel groups: each group has a parent id, a parent navigation, its
 * child groups and its channels.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class channel_group
    {
        /// <summary>
        /// Both collections start empty, so a new group can take children and channels before it is
        /// saved.
        /// </summary>
        public channel_group()
        {
            this.child_channel_groups = new HashSet<channel_group>();
            this.channels = new HashSet<channel>();
        }
    
        public long id { get; set; }
        public long parent_id { get; set; }
        public string name { get; set; }
    
        public virtual ICollection<channel_group> child_channel_groups { get; set; }
        public virtual channel_group parent_channel_group { get; set; }
        public virtual ICollection<channel> channels { get; set; }
    }
}
