/*
 * Entity storing one numbered link string for a channel; a channel can hold several of them.
 */
namespace JALTEVIK.Data
{
    public partial class channel_rtsp
    {
        public long id { get; set; }
        public long id_channel { get; set; }
        public string link { get; set; }
        public long number { get; set; }
    
        public virtual channel channel { get; set; }
    }
}
