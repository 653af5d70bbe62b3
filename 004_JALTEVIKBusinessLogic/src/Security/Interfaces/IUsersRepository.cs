using System.Collections.Generic;

namespace JALTEVIK.BusinessLogic.Security.Interfaces
{
    /// <summary>
    /// A stored user: RoleId is the id of its role (RolesHelper.*RoleId).
    /// </summary>
    public class UserRecord
    {
        public string Id { get; set; }
        public string Username { get; set; }
        public string RoleId { get; set; }
        public string Comment { get; set; }
    }

    /// <summary>
    /// The users, their roles and login history; passwords are kept only as a hash.
    /// </summary>
    public interface IUsersRepository
    {
        IList<UserRecord> GetUsers();
        /// <summary>Stores a new user and sets its Id.</summary>
        void Create(UserRecord user, string password);
        /// <summary>Writes back the name, role and comment.</summary>
        void Update(UserRecord user);
        void Delete(string id);
        bool CheckPassword(string id, string password);
        void ChangePassword(string id, string password);
        /// <summary>The user of that name and password, its login recorded; null when they do not match.</summary>
        UserRecord Login(string username, string password);
        /// <summary>The user of that id, its login recorded without a password; null when it is not stored.</summary>
        UserRecord Login(string id);
    }
}
