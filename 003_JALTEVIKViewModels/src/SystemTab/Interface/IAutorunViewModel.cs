/*
 * Declares autorun settings: a list of concrete UserViewModel users, the selected user, autorun
 * and auto-login flags, and a save command.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.Security;

namespace JALTEVIK.ViewModels.SystemTab.Interface
{
    public interface IAutorunViewModel
    {
        IEnumerable<UserViewModel> Users { get; }

        DelegateCommand SaveAutorunCommand { get; }

        bool IsAutorunChecked { get; set; }

        bool IsAutoLoginChecked { get; set; }

        UserViewModel SelectedUser { get; set; }
    }
}
