/*
 * Declares the user management contract: a settable list of concrete UserViewModel items, new,
 * selected and edited users, commands to remove, create, update and change passwords, role names,
 * error text, a delete-canceled flag, created, updated, deleting and password-changed events, and
 * methods to reload a user or create an empty one.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Security.Interface
{
    public interface IUsersViewModel
    {
        ObservableCollection<UserViewModel> Users { get; set; }
        IUserViewModel NewUser { get; set; }
        IUserViewModel SelectedUser { get; set; }

        DelegateCommand RemoveUserCommand { get; }
        DelegateCommand CreateUserCommand { get; }
        DelegateCommand UpdateUserCommand { get; }
        DelegateCommand ChangePasswordUserCommand { get; }

        IEnumerable<String> Roles { get; }

        bool DeleteCanceled { get; set; }

        bool CanRoleChange { get; }

        String CurrentError { get; set; }

        IUserViewModel EditedUser { get; set; }

        event EventHandler UserCreated;
        event EventHandler UserUpdated;
        event EventHandler UserDeleting;
        void ReloadUser(IUserViewModel userViewModel);
        IUserViewModel CreateEmptyUser();
        event EventHandler PasswordChanged;
    }
}
