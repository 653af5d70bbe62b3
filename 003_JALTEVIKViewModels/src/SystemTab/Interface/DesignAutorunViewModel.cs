/*
 * Implements IAutorunViewModel with plain auto-properties and no behaviour; nothing here assigns
 * Users, SaveAutorunCommand or SavedUser, so they stay null, while the flags and SelectedUser can
 * be set freely.
 */
using System.Collections.Generic;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.Security;

namespace JALTEVIK.ViewModels.SystemTab.Interface
{
    class DesignAutorunViewModel : IAutorunViewModel
    {

        public IEnumerable<UserViewModel> Users { get; private set; }
        public DelegateCommand SaveAutorunCommand { get; private set; }
        public bool IsAutorunChecked { get; set; }
        public bool IsAutoLoginChecked { get; set; }
        public UserViewModel SelectedUser { get; set; }
        public string SavedUser { get; private set; }
    }
}
