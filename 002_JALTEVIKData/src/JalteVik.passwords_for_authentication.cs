/*
 * Standalone entity pairing a login string with a password string.
 */
namespace JALTEVIK.Data
{
    public partial class passwords_for_authentication
    {
        public long id { get; set; }
        public string login { get; set; }
        public string password { get; set; }
    }
}
