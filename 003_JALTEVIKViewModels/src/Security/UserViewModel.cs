/*
 * A bindable user form: the indexer checks single fields, and Error returns the first failure in
 * name, role, then confirmation order. Clone copies the backing fields directly, so building the
 * copy raises no notifications, and edits on the copy leave the original untouched.
 */
using System;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.Security.Interface;

namespace JALTEVIK.ViewModels.Security
{
    /// <summary>
    /// One user of the users screen; Role is the role's display name (Resources.*Role). The password
    /// fields are filled only in the forms and never hold the stored password.
    /// </summary>
    public class UserViewModel : ViewModelBase, IUserViewModel
    {
        private string _id;
        private string _username;
        private string _password;
        private string _passwordConfirm;
        private string _role;
        private string _comment;
        private string _currentPassword;

        public String Id
        {
            get { return _id; }
            set
            {
                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        public String Username
        {
            get { return _username; }
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
            }
        }

        public String Password
        {
            get { return _password; }
            set
            {
                _password = value;
                // PasswordConfirm is notified too, because its check compares it with Password and
                // must refresh whenever Password changes.
                RaisePropertiesChanged("Password", "PasswordConfirm");
            }
        }

        public String PasswordConfirm
        {
            get { return _passwordConfirm; }
            set
            {
                _passwordConfirm = value;
                RaisePropertyChanged("PasswordConfirm");
            }
        }

        public String Role
        {
            get { return _role; }
            set
            {
                _role = value;
                RaisePropertyChanged("Role");
            }
        }

        public String Comment
        {
            get { return _comment; }
            set
            {
                _comment = value;
                RaisePropertyChanged("Comment");
            }
        }

        public String CurrentPassword
        {
            get { return _currentPassword; }
            set
            {
                _currentPassword = value;
                RaisePropertyChanged("CurrentPassword");
            }
        }

        public object Clone()
        {
            // The initializer sets private fields directly, which the same class may do; the
            // fields are all strings, so editing the clone never changes the original.
            return new UserViewModel
            {
                _id = _id, _username = _username, _password = _password, _passwordConfirm = _passwordConfirm,
                _role = _role, _comment = _comment, _currentPassword = _currentPassword
            };
        }

        /// <summary>
        /// The name and role are required; the password only when one is entered, and its
        /// confirmation must match it.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                // Column names other than these three return null, so Password, Comment and the
                // rest never report an error on their own. A whitespace-only name fails the
                // Username check.
                switch (columnName)
                {
                    case "Username":
                        return string.IsNullOrWhiteSpace(Username) ? Resources.UserNameRequired : null;
                    case "Role":
                        return string.IsNullOrEmpty(Role) ? Resources.RoleRequired : null;
                    case "PasswordConfirm":
                        // Null and empty count as equal, so two empty fields pass. For example,
                        // Password "abc" with a null PasswordConfirm gives PasswordsDoNotMatch.
                        return (Password ?? "") != (PasswordConfirm ?? "") ? Resources.PasswordsDoNotMatch : null;
                }
                return null;
            }
        }

        public string Error
        {
            // Null when all checks pass; ?? stops at the first message, so a missing name hides
            // any role or password error.
            get { return this["Username"] ?? this["Role"] ?? this["PasswordConfirm"]; }
        }
    }
}
