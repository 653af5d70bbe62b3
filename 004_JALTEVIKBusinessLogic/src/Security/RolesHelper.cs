/*
 * Checks whether the name recorded in AccountHelper belongs to a stored user holding the admin
 * role. The three constants are role ids as stored in the roles table.
 */
using System.Linq;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.Security
{
    /// <summary>
    /// The roles of the logged-in user (AccountHelper.CurrentUserIdentityName), as stored.
    /// </summary>
    public static class RolesHelper
    {
        public const string AdminRoleId = "admin";
        public const string OperatorRoleId = "operator";
        public const string IntegrationRoleId = "integration";

        public static bool IsAdmin()
        {
            var name = AccountHelper.CurrentUserIdentityName;
            // Before a login sets the name, the answer is false without touching the database.
            if (name == null)
                return false;
            // A fresh context per call, so every check queries the current data.
            using (var db = new JalteVikEntities())
                return db.users.Any(u => u.username == name && u.roles.Any(r => r.id == AdminRoleId));
        }
    }
}
