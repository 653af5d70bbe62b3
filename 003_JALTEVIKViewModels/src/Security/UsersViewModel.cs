/*
 * Manages the users screen's rows, each a UserViewModel loaded once from the repository in the
 * constructor. A role is held as its display name and mapped to a role id through RoleNames only
 * when a record is written. Create, update, delete and password change each validate first, put
 * any message in CurrentError and stop, or else call the repository, update the local rows and
 * raise their event. Users are matched to the logged-in user by name against AccountHelper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.ViewModels.Security.Interface;

namespace JALTEVIK.ViewModels.Security
{
    /// <summary>
    /// The users screen over the users store: NewUser is the create form, EditedUser a copy of
    /// SelectedUser for the edit and password forms; a failure is shown in CurrentError.
    /// </summary>
    public class UsersViewModel : ViewModelBase, IUsersViewModel
    {
        /// <summary>
        /// Maps a role id to its display name. ToRecord searches this map by value, so the display
        /// names must be distinct for it to find the right id. The map is built from Resources once
        /// per type.
        /// </summary>
        private static readonly Dictionary<string, string> RoleNames = new Dictionary<string, string>
        {
            { RolesHelper.AdminRoleId, Resources.AdminRole },
            { RolesHelper.OperatorRoleId, Resources.OperatorRole },
            { RolesHelper.IntegrationRoleId, Resources.IntegrationClientRole }
        };

        private readonly IUsersRepository _usersRepository;
        private ObservableCollection<UserViewModel> _users;
        private IUserViewModel _newUser;
        private IUserViewModel _selectedUser;
        private IUserViewModel _editedUser;
        private string _currentError;
        private DelegateCommand _removeUserCommand;
        private DelegateCommand _createUserCommand;
        private DelegateCommand _updateUserCommand;
        private DelegateCommand _changePasswordUserCommand;

        public UsersViewModel(IUsersRepository usersRepository)
        {
            _usersRepository = usersRepository;
            // A null RoleId becomes a null Role, while a RoleId missing from RoleNames makes the
            // indexer throw KeyNotFoundException. Passwords are not loaded into the rows.
            _users = new ObservableCollection<UserViewModel>(usersRepository.GetUsers().Select(u => new UserViewModel
            {
                Id = u.Id, Username = u.Username, Comment = u.Comment, Role = u.RoleId == null ? null : RoleNames[u.RoleId]
            }));
            _newUser = CreateEmptyUser();
        }

        public event EventHandler UserCreated;
        public event EventHandler UserUpdated;
        public event EventHandler UserDeleting;
        public event EventHandler PasswordChanged;

        public ObservableCollection<UserViewModel> Users
        {
            get { return _users; }
            set
            {
                _users = value;
                RaisePropertyChanged("Users");
            }
        }

        public IUserViewModel NewUser
        {
            get { return _newUser; }
            set
            {
                _newUser = value;
                RaisePropertyChanged("NewUser");
            }
        }

        public IUserViewModel SelectedUser
        {
            get { return _selectedUser; }
            set
            {
                _selectedUser = value;
                RaisePropertyChanged("SelectedUser");
                // EditedUser is a clone, so form edits leave the list row alone until UpdateUser
                // copies them back; selecting another user discards unsaved edits.
                EditedUser = value == null ? null : (IUserViewModel)value.Clone();
            }
        }

        public IUserViewModel EditedUser
        {
            get { return _editedUser; }
            set
            {
                _editedUser = value;
                // CanRoleChange depends on EditedUser, so it is notified along with it.
                RaisePropertiesChanged("EditedUser", "CanRoleChange");
            }
        }

        public IEnumerable<String> Roles
        {
            get { return RoleNames.Values; }
        }

        public bool DeleteCanceled { get; set; }

        /// <summary>The logged-in user cannot change its own role.</summary>
        public bool CanRoleChange
        {
            get { return EditedUser == null || !IsLoggedIn(EditedUser); }
        }

        public String CurrentError
        {
            get { return _currentError; }
            set
            {
                _currentError = value;
                RaisePropertyChanged("CurrentError");
            }
        }

        public DelegateCommand CreateUserCommand
        {
            get { return _createUserCommand ?? (_createUserCommand = new DelegateCommand(CreateUser)); }
        }

        public DelegateCommand UpdateUserCommand
        {
            get { return _updateUserCommand ?? (_updateUserCommand = new DelegateCommand(UpdateUser, () => EditedUser != null)); }
        }

        /// <summary>The logged-in user cannot delete itself.</summary>
        public DelegateCommand RemoveUserCommand
        {
            get { return _removeUserCommand ?? (_removeUserCommand = new DelegateCommand(RemoveUser, () => SelectedUser != null && !IsLoggedIn(SelectedUser))); }
        }

        public DelegateCommand ChangePasswordUserCommand
        {
            get { return _changePasswordUserCommand ?? (_changePasswordUserCommand = new DelegateCommand(ChangePassword, () => EditedUser != null)); }
        }

        public IUserViewModel CreateEmptyUser()
        {
            // Operator is preselected, so a new form passes the role check before any role is
            // picked.
            return new UserViewModel { Role = Resources.OperatorRole };
        }

        /// <summary>
        /// Discards form edits by copying the list row with the same Id back into the form and
        /// clearing all three password fields; a form whose Id matches no row is left unchanged.
        /// </summary>
        public void ReloadUser(IUserViewModel userViewModel)
        {
            var stored = Users.FirstOrDefault(u => u.Id == userViewModel.Id);
            if (stored == null)
                return;
            userViewModel.Username = stored.Username;
            userViewModel.Role = stored.Role;
            userViewModel.Comment = stored.Comment;
            userViewModel.Password = userViewModel.PasswordConfirm = userViewModel.CurrentPassword = null;
        }

        private static bool IsLoggedIn(IUserViewModel user)
        {
            // Compares by name with exact, case-sensitive equality, not by id.
            return user.Username == AccountHelper.CurrentUserIdentityName;
        }

        private static UserRecord ToRecord(IUserViewModel user)
        {
            // The name is trimmed, and the role id is found by searching RoleNames for the display
            // name held in Role.
            return new UserRecord
            {
                Id = user.Id, Username = user.Username.Trim(), Comment = user.Comment,
                RoleId = RoleNames.First(r => r.Value == user.Role).Key
            };
        }

        /// <summary>The form's first error, a name another user has, or null.</summary>
        private string Validate(IUserViewModel user, bool withPassword)
        {
            if (user.Error != null)
                return user.Error;
            // withPassword is true only when creating a user; an update leaves the stored password
            // alone.
            if (withPassword && string.IsNullOrEmpty(user.Password))
                return Resources.PasswordRequired;
            // Compares the trimmed name ignoring case and skips the user's own row by Id. For
            // example, renaming to " admin " is rejected when another user is named "Admin".
            if (Users.Any(u => u.Id != user.Id && string.Equals(u.Username, user.Username.Trim(), StringComparison.OrdinalIgnoreCase)))
                return Resources.UserNameExists;
            return null;
        }

        private void CreateUser()
        {
            CurrentError = Validate(NewUser, true);
            if (CurrentError != null)
                return;
            var record = ToRecord(NewUser);
            _usersRepository.Create(record, NewUser.Password);
            // The row takes the trimmed name from the record and the display role from the form;
            // the password is not kept in it.
            Users.Add(new UserViewModel { Id = record.Id, Username = record.Username, Role = NewUser.Role, Comment = record.Comment });
            // A fresh form replaces the used one rather than clearing it, and the NewUser
            // notification makes the view rebind.
            NewUser = CreateEmptyUser();
            if (UserCreated != null)
                UserCreated(this, EventArgs.Empty);
        }

        private void UpdateUser()
        {
            CurrentError = Validate(EditedUser, false);
            if (CurrentError != null)
                return;
            var stored = Users.First(u => u.Id == EditedUser.Id);
            var record = ToRecord(EditedUser);
            _usersRepository.Update(record);
            // Checked on the row, which still holds the old name, so renaming the logged-in user
            // moves AccountHelper's name to the new one; this must run before the row is updated
            // below.
            if (IsLoggedIn(stored))
                AccountHelper.CurrentUserIdentityName = record.Username;
            stored.Username = record.Username;
            // The role id is mapped back through RoleNames, which gives the same display name the
            // form held.
            stored.Role = RoleNames[record.RoleId];
            stored.Comment = record.Comment;
            if (UserUpdated != null)
                UserUpdated(this, EventArgs.Empty);
        }

        /// <summary>UserDeleting lets the view ask first; DeleteCanceled set by it stops the delete.</summary>
        private void RemoveUser()
        {
            // Reset before the event is raised, so a cancel from an earlier delete does not carry
            // over; a handler sets it to true to stop the delete.
            DeleteCanceled = false;
            if (UserDeleting != null)
                UserDeleting(this, EventArgs.Empty);
            if (DeleteCanceled)
                return;
            var user = Users.First(u => u.Id == SelectedUser.Id);
            _usersRepository.Delete(user.Id);
            // SelectedUser is cleared before the row leaves the list, and its setter also clears
            // EditedUser.
            SelectedUser = null;
            Users.Remove(user);
        }

        /// <summary>The edited user's current password must be given with the new one and its confirmation.</summary>
        private void ChangePassword()
        {
            // The checks run in order and the first failure wins: a wrong current password, then
            // an empty new password, then a confirmation mismatch reported by the form's own
            // indexer.
            if (!_usersRepository.CheckPassword(EditedUser.Id, EditedUser.CurrentPassword))
                CurrentError = Resources.WrongCurrentPassword;
            else if (string.IsNullOrEmpty(EditedUser.Password))
                CurrentError = Resources.PasswordRequired;
            else
                CurrentError = EditedUser["PasswordConfirm"];
            if (CurrentError != null)
                return;
            _usersRepository.ChangePassword(EditedUser.Id, EditedUser.Password);
            // All three password fields are cleared only after a successful change; after a
            // failure they stay as typed.
            EditedUser.Password = EditedUser.PasswordConfirm = EditedUser.CurrentPassword = null;
            if (PasswordChanged != null)
                PasswordChanged(this, EventArgs.Empty);
        }
    }
}
