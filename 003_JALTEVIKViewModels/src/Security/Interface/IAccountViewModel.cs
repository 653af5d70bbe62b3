/*
 * Declares the login contract: username and password, login, auto-login and logout commands, an
 * error text, two validation flags, and LoggedIn and LoggedOut events.
 */
using System;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Security.Interface
{
    public interface IAccountViewModel
    {
        string Username{ get; set; }
        string Password { get; set; }
        DelegateCommand LoginCommand { get; }
        DelegateCommand AutoLoginCommand { get; }
        DelegateCommand LogoutCommand { get; }

        string LoginError { get; set; }
        bool IsValidate { get; set; }
        bool IsValidateEnabled { get; set; }

        event EventHandler<EventArgs> LoggedIn;
        event EventHandler<EventArgs> LoggedOut;
    }
}
