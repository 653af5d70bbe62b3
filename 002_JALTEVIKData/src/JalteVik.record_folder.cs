/*
 * Entity describing a storage folder by path, size limit and recycle flag; it is referenced by
 * archive settings and by channels, and both of those collections start empty on construction, so
 * either can be filled before saving.
 */
namespace JALTEVIK.Data
{
    using System.Collections.Generic;
    
    public partial class record_folder
    {
        public record_folder()
        {
            this.archive_settings = new HashSet<archive_settings>();
            this.channels = new HashSet<channel>();
        }
    
        public long id { get; set; }
        public string path { get; set; }
        public long max_size { get; set; }
        public bool is_recycle_record { get; set; }
    
        public virtual ICollection<archive_settings> archive_settings { get; set; }
        public virtual ICollection<channel> channels { get; set; }
    }
}
