/*
 * Runs login and logout against the users store and the autorun settings. A manual login checks
 * the typed name and password, while auto-login looks up the stored user by id. Both paths end in
 * OnLoggedIn, which sets the global name, shows it in Username and raises LoggedIn; logout clears
 * the global name and raises LoggedOut.
 */
using System;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.ViewModels.Security.Interface;

namespace JALTEVIK.ViewModels.Security
{
    /// <summary>
    /// The login form: a login sets AccountHelper.CurrentUserIdentityName (which RolesHelper
    /// follows) and raises LoggedIn; a logout clears it and raises LoggedOut.
    /// </summary>
    public class AccountViewModel : ViewModelBase, IAccountViewModel
    {
        private readonly IUsersRepository _usersRepository;
        private readonly IAutorunSettingsRepository _autorunSettingsRepository;
        private string _username;
        private string _password;
        private string _loginError;
        private bool _isValidate;
        private bool _isValidateEnabled;
        private DelegateCommand _loginCommand;
        private DelegateCommand _autoLoginCommand;
        private DelegateCommand _logoutCommand;

        public AccountViewModel(IUsersRepository usersRepository, IAutorunSettingsRepository autorunSettingsRepository)
        {
            _usersRepository = usersRepository;
            _autorunSettingsRepository = autorunSettingsRepository;
        }

        public event EventHandler<EventArgs> LoggedIn;
        public event EventHandler<EventArgs> LoggedOut;

        public string Username
        {
            get { return _username; }
            set
            {
                _username = value;
                RaisePropertyChanged("Username");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string LoginError
        {
            get { return _loginError; }
            set
            {
                _loginError = value;
                RaisePropertyChanged("LoginError");
            }
        }

        public bool IsValidate
        {
            get { return _isValidate; }
            set
            {
                _isValidate = value;
                RaisePropertyChanged("IsValidate");
            }
        }

        public bool IsValidateEnabled
        {
            get { return _isValidateEnabled; }
            set
            {
                _isValidateEnabled = value;
                RaisePropertyChanged("IsValidateEnabled");
            }
        }

        public DelegateCommand LoginCommand
        {
            // Each command is created on first read and cached, so the view always gets the same
            // instance.
            get { return _loginCommand ?? (_loginCommand = new DelegateCommand(Login)); }
        }

        /// <summary>Logs in the stored auto-login user when auto-login is on; otherwise does nothing.</summary>
        public DelegateCommand AutoLoginCommand
        {
            get { return _autoLoginCommand ?? (_autoLoginCommand = new DelegateCommand(AutoLogin)); }
        }

        public DelegateCommand LogoutCommand
        {
            get { return _logoutCommand ?? (_logoutCommand = new DelegateCommand(Logout)); }
        }

        private void Login()
        {
            // IsValidateEnabled is set to true on every attempt and is never reset in this class;
            // IsValidate then records whether the last attempt succeeded.
            IsValidateEnabled = true;
            var user = _usersRepository.Login(Username, Password);
            IsValidate = user != null;
            LoginError = user == null ? Resources.LoginError : null;
            // The password is cleared after every attempt, successful or not, so a failed login
            // needs it typed again.
            Password = null;
            if (user != null)
                OnLoggedIn(user);
        }

        private void AutoLogin()
        {
            var autorun = _autorunSettingsRepository.GetAutorunSettings();
            // No repository call is made unless auto-login is checked and a user is stored. The
            // lookup takes only an id, and a null result leaves the form untouched with no error
            // shown.
            var user = autorun.IsAutoLoginChecked && autorun.User != null ? _usersRepository.Login(autorun.User.id) : null;
            if (user != null)
                OnLoggedIn(user);
        }

        private void OnLoggedIn(UserRecord user)
        {
            // The global name is set before LoggedIn fires, so handlers already see the new user.
            AccountHelper.CurrentUserIdentityName = user.Username;
            Username = user.Username;
            if (LoggedIn != null)
                LoggedIn(this, EventArgs.Empty);
        }

        private void Logout()
        {
            // Username keeps the last name after logout; only the global identity is cleared.
            AccountHelper.CurrentUserIdentityName = null;
            if (LoggedOut != null)
                LoggedOut(this, EventArgs.Empty);
        }
    }
}
