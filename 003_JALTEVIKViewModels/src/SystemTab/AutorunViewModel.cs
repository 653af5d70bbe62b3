/*
 * Manages whether the program starts with Windows and which user logs in automatically. The
 * constructor reads the stored autorun record and picks the selected user: the stored one when
 * auto-login is on and a user is stored, otherwise the first operator, failing that the first
 * administrator. SaveAutorun writes or deletes the program's value under the machine-wide Run key
 * and then stores the record. When the shared user list changes, the selection is repaired, and
 * the record is stored again if the form had nothing unsaved.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using DevExpress.Xpf.Mvvm;
using Microsoft.Win32;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.Data;
using JALTEVIK.ViewModels.Security;
using JALTEVIK.ViewModels.Security.Interface;
using JALTEVIK.ViewModels.SystemTab.Interface;

namespace JALTEVIK.ViewModels.SystemTab
{
    public class AutorunViewModel : ViewModelBase, IAutorunViewModel
    {
        #region fields

        /// <summary>
        /// Key under LocalMachine whose values Windows runs at logon; the value name below
        /// identifies this program's entry.
        /// </summary>
        private const string RegistryPath = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run";
        private const string RegistryKeyName = "JalteVik";

        private readonly IEnumerable<UserViewModel> _users;
        private DelegateCommand _saveAutorunCommand;
        private bool _isAutorunChecked;
        private bool _isAutoLoginChecked;
        private UserViewModel _selectedUser;
        private readonly IAutorunSettingsRepository _autorunSettingsRepository;
        private readonly IAutorunRecord _autorunRecord;
        #endregion

        public IEnumerable<UserViewModel> Users
        {
            // Filtered on each read rather than copied, so users added to the shared collection
            // appear on the next read; integration client users are never offered.
            get { return _users.Where(x => x.Role != Resources.IntegrationClientRole); }
        }

        #region commands

        public DelegateCommand SaveAutorunCommand
        {
            get
            {
                return _saveAutorunCommand ??
                       (_saveAutorunCommand =
                        new DelegateCommand(SaveAutorun, CanExecuteSaveAutorunCommand)
                        );
            }
        }

        /// <summary>
        /// Enabled when any choice differs from the stored record, no user is stored yet or none
        /// is selected.
        /// </summary>
        private bool CanExecuteSaveAutorunCommand()
        {
            // The null checks come before the Id comparison, so the stored user's id is read only
            // when both the stored and the selected user exist.
            return  IsAutorunChecked != _autorunRecord.IsAutorunChecked ||
                    IsAutoLoginChecked != _autorunRecord.IsAutoLoginChecked ||
                    _autorunRecord.User == null ||
                    SelectedUser == null ||
                    !SelectedUser.Id.Equals(_autorunRecord.User.id);
        }

        #endregion

        public bool IsAutorunChecked
        {
            get { return _isAutorunChecked; }
            set
            {
                _isAutorunChecked = value;
                RaisePropertyChanged("IsAutorunChecked");
            }
        }

        public bool IsAutoLoginChecked
        {
            get { return _isAutoLoginChecked; }
            set
            {
                _isAutoLoginChecked = value;
                RaisePropertyChanged("IsAutoLoginChecked");
            }
        }

        public UserViewModel SelectedUser
        {
            get { return  _selectedUser; }
            set
            {
                _selectedUser = value;
                RaisePropertyChanged("SelectedUser");
            }

        }

        public AutorunViewModel(IUsersViewModel usersViewModel, IAutorunSettingsRepository autorunSettingsRepository)
        {
            _autorunSettingsRepository = autorunSettingsRepository;
            _autorunRecord = _autorunSettingsRepository.GetAutorunSettings(); 
            _isAutorunChecked = _autorunRecord.IsAutorunChecked;
            _isAutoLoginChecked = _autorunRecord.IsAutoLoginChecked;
            // Subscribing to the shared collection lets additions and removals of users repair the
            // selection.
            usersViewModel.Users.CollectionChanged += Users_CollectionChanged;
            _users = usersViewModel.Users;
                        // If the stored user is no longer in the list, or no operator or
                        // administrator exists, SelectedUser ends up null and the save command
                        // stays enabled.
                        _selectedUser =
                (  (_autorunRecord.User == null || !_isAutoLoginChecked) ?
                    (Users.FirstOrDefault(x => x.Role == Resources.OperatorRole) ?? Users.FirstOrDefault(x => x.Role == Resources.AdminRole))
                    :
                Users.FirstOrDefault(x => x.Id == _autorunRecord.User.id));
        }

        #region members
        public void SaveAutorun()
        {
            if (IsAutorunChecked)
                RegisterInStartup();
            else
                UnRegisterInStartup();
            // The record is stored after the registry step, so if that step throws the record is
            // not updated.
            WriteChanges();
        }

        private void RegisterInStartup()
        {
            // Opens the key for writing, creating it if absent, and stores the entry assembly's
            // full path as the value, replacing any earlier path.
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryPath, true) ?? Registry.LocalMachine.CreateSubKey(RegistryPath);
            registryKey.SetValue(RegistryKeyName, Assembly.GetEntryAssembly().Location);
            registryKey.Close();
        }

        private void UnRegisterInStartup()
        {
            RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(RegistryPath, true);
            // The value is deleted only when present; with throwOnMissingValue false the call
            // would not throw either way.
            if (registryKey.GetValue(RegistryKeyName) != null)
                registryKey.DeleteValue(RegistryKeyName, false);
            registryKey.Close();
        }

        private void WriteChanges()
        {
            _autorunRecord.IsAutorunChecked = _isAutorunChecked;
            _autorunRecord.IsAutoLoginChecked = _isAutoLoginChecked;
            // Stores only the user id, or no user when none is selected.
            if(_selectedUser == null)
                _autorunRecord.User = null;
            else if(_autorunRecord.User == null)
                _autorunRecord.User = new user() {id = _selectedUser.Id};
            else
                _autorunRecord.User.id = _selectedUser.Id;
            // Persists the autorun flag, the auto-login flag and the user in one update.
            _autorunSettingsRepository.Update(_autorunRecord);
        }

        private void Users_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Unsaved choices are not stored here: SaveAutorun stores them with the Run key.
            var isSaved = !CanExecuteSaveAutorunCommand();
            if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.Contains(_selectedUser))
            {
                // The removed items are excluded explicitly; the replacement is the first
                // operator, else the first administrator, else null. Auto-login is turned off
                // because the user it named is gone.
                List<UserViewModel> users = Users.Except(e.OldItems.Cast<UserViewModel>()).ToList();
                var operatorUser = users.FirstOrDefault(x => x.Role == Resources.OperatorRole);
                if (operatorUser == null)
                    operatorUser = users.FirstOrDefault(x => x.Role == Resources.AdminRole);
                SelectedUser = operatorUser;
                IsAutoLoginChecked = false;
            }
            if (e.Action == NotifyCollectionChangedAction.Add && !IsAutoLoginChecked)
            {
                // Uses sender, the unfiltered shared list; the role tests still match only
                // operators or administrators. While auto-login is on, the chosen user is kept.
                var users = (sender as IEnumerable<UserViewModel>).ToList();
                var operatorUser = users.FirstOrDefault(x => x.Role == Resources.OperatorRole);
                if (operatorUser == null)
                    operatorUser = users.FirstOrDefault(x => x.Role == Resources.AdminRole);
                SelectedUser = operatorUser;
            }

            // Persisted on every collection change, including actions other than Add and Remove,
            // while the form held no unsaved choice.
            if (isSaved)
                WriteChanges();
            // Tells bindings to read the filtered Users again.
            RaisePropertyChanged("Users");
        }

        #endregion
    }
}
