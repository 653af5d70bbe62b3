/*
 * Standalone entity holding a version string and an optional date.
 */
namespace JALTEVIK.Data
{
    using System;
    
    public partial class marker
    {
        public long id { get; set; }
        public string version { get; set; }
        public Nullable<System.DateTime> date { get; set; }
    }
}
