/*
 * Standalone entity pairing a numeric id with a string value.
 */
namespace JALTEVIK.Data
{
    public partial class setting
    {
        public long id { get; set; }
        public string value { get; set; }
    }
}
