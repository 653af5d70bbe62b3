namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// The user the program works for, as the system log records it; set at login.
    /// </summary>
    public static class AccountHelper
    {
        public static string CurrentUserIdentityName { get; set; }
    }
}
