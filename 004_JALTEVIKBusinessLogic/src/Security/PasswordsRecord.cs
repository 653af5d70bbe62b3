using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// A row of passwords_for_authentication; Id is 0 until it is stored.
    /// </summary>
    public class PasswordsRecord : IPasswordsRecord
    {
        public long Id { get; internal set; }
        public string Login { get; set; }
        public string Password { get; set; }
    }
}
