namespace JALTEVIK.BusinessLogic.Security.Interfaces
{
    /// <summary>
    /// A default login the perimeter tries on a device found by a search.
    /// </summary>
    public interface IPasswordsRecord
    {
        string Login { get; set; }
        string Password { get; set; }
    }
}
