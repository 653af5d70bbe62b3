/*
 * Works the users screen and the login view model against a fresh TestDatabase. Create fills and
 * submits the new-user form, and Login submits credentials and reports success as the absence of
 * LoginError. The tests check logins, admin role detection, refused duplicates, password changes
 * and the rule that the logged-in user can't be removed.
 */
using System.Linq;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.Tests.Data;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Security;
using Xunit;

namespace JALTEVIK.Tests.Security
{
    [Collection("Database")]
    public class UsersTests
    {
        /// <summary>
        /// Sets the password and its confirmation to the same value; a refusal shows in
        /// users.CurrentError, not as an exception.
        /// </summary>
        internal static void Create(UsersViewModel users, string name, string password, string role)
        {
            users.NewUser.Username = name;
            users.NewUser.Password = users.NewUser.PasswordConfirm = password;
            users.NewUser.Role = role;
            users.CreateUserCommand.Execute(null);
        }

        private static bool Login(AccountViewModel account, string name, string password)
        {
            account.Username = name;
            account.Password = password;
            account.LoginCommand.Execute(null);
            // Success is read as LoginError staying null.
            return account.LoginError == null;
        }

        [SqliteFact]
        public void AUserCreatedOnTheUsersScreenLogsInWithItsPasswordAndOnlyTheAdminSeesTheAdminFlags()
        {
            using (new TestDatabase())
            {
                var store = new UsersRepository();
                var users = new UsersViewModel(store);
                var account = new AccountViewModel(store, new AutorunSettingsRepository());
                var loggedIn = 0;
                account.LoggedIn += (sender, args) => loggedIn++;
                // An operator account, so the admin checks below can tell the roles apart.
                Create(users, "ivan", "secret", Resources.OperatorRole);
                Assert.Null(users.CurrentError);

                Assert.False(Login(account, "ivan", "wrong"));
                Assert.Equal(Resources.LoginError, account.LoginError);
                // A wrong password neither logs in nor raises LoggedIn.
                Assert.Equal(0, loggedIn);
                Assert.True(Login(account, "ivan", "secret"));
                Assert.Equal(1, loggedIn);
                Assert.Equal("ivan", AccountHelper.CurrentUserIdentityName);
                Assert.False(RolesHelper.IsAdmin());

                // The admin login with password admin exists in a fresh database.
                Assert.True(Login(account, "admin", "admin"));
                Assert.True(RolesHelper.IsAdmin());
                account.LogoutCommand.Execute(null);
                // Logout clears both the identity name and the admin flag.
                Assert.Null(AccountHelper.CurrentUserIdentityName);
                Assert.False(RolesHelper.IsAdmin());
            }
        }

        [SqliteFact]
        public void TheUsersScreenRefusesADuplicateNameAWrongCurrentPasswordAndDeletingTheLoggedInUser()
        {
            using (new TestDatabase())
            {
                var store = new UsersRepository();
                var users = new UsersViewModel(store);
                var account = new AccountViewModel(store, new AutorunSettingsRepository());
                Create(users, "ivan", "secret", Resources.OperatorRole);
                // The name differs only in case and is still refused.
                Create(users, "IVAN", "other", Resources.AdminRole);
                Assert.Equal(Resources.UserNameExists, users.CurrentError);
                // Only the admin and the first operator exist.
                Assert.Equal(new[] { "admin", "ivan" }, store.GetUsers().Select(u => u.Username));

                users.SelectedUser = users.Users.Single(u => u.Username == "ivan");
                users.EditedUser.CurrentPassword = "bad";
                users.EditedUser.Password = users.EditedUser.PasswordConfirm = "changed";
                users.ChangePasswordUserCommand.Execute(null);
                // A wrong current password blocks the change.
                Assert.Equal(Resources.WrongCurrentPassword, users.CurrentError);
                users.EditedUser.CurrentPassword = "secret";
                users.ChangePasswordUserCommand.Execute(null);
                Assert.Null(users.CurrentError);
                // After the change only the new password logs in.
                Assert.False(Login(account, "ivan", "secret"));
                Assert.True(Login(account, "ivan", "changed"));

                Assert.True(Login(account, "admin", "admin"));
                users.SelectedUser = users.Users.Single(u => u.Username == "admin");
                // The logged-in admin can't be removed.
                Assert.False(users.RemoveUserCommand.CanExecute(null));
                users.SelectedUser = users.Users.Single(u => u.Username == "ivan");
                users.RemoveUserCommand.Execute(null);
                Assert.Equal(new[] { "admin" }, store.GetUsers().Select(u => u.Username));
                // The removed user can no longer log in.
                Assert.False(Login(account, "ivan", "changed"));
                account.LogoutCommand.Execute(null);
            }
        }
    }
}
