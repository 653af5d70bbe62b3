/*
 * Contract for the add-device screen. It covers automatic network search with start and stop
 * commands, manual entry through DeviceName, IpAdress, Port, UserName and Password, adding the
 * selected results, and grouping channels in a device tree. It also holds login and default
 * password records, with a save command and a modified flag. Search results land in
 * DeviceSearchResult, read-only counters such as PerimeterDeviceCount, CamerasCount and VrCount
 * report totals, and OnMessageBoxShow asks the view to show a message box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using DevExpress.Xpf.Mvvm;
using GalaSoft.MvvmLight.Command;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels
{
    public interface IAddDeviceViewModel
    {
        DelegateCommand StartSearchCommand { get; }
        DelegateCommand AddSelectedDeviceCommand { get; }
        DelegateCommand<IList> RemoveDeviceCommand { get; }
        DelegateCommand ManualAddDeviceCommand { get; }
        /// <summary>
        /// Cancel and group-selection actions use MvvmLight RelayCommand while the rest use
        /// DevExpress DelegateCommand; both implement ICommand, so XAML bindings treat them alike.
        /// </summary>
        RelayCommand CancelManualAddCommand { get; }
        RelayCommand CancelAddSelectedDevicesCommand { get; }
        RelayCommand<object> SetSelectedGroupTreeItemCommand { get; }
        DelegateCommand<object> AddChannelToSelectedGroupCommand { get; }
        DelegateCommand<IList> RemoveGropsCommand { get; }
        DelegateCommand NewGropCommand { get; }

        IDeviceTreeViewModel DeviceTreeViewModel { get; }

        IList SelectedAutoSearchItems { get; set; }
        IList SelectedLogins { get; set; }
        object SelectedChannelGroupTreeItem { get; set; }
        /// <summary>
        /// The started threads are exposed as a settable List&lt;Thread&gt;, so callers work on the
        /// same list instance the implementation holds unless they assign a new one.
        /// </summary>
        List<Thread>  StartedThreadList { get; set; }

        string DeviceName { get; set; }
        string IpAdress { get; set; }
        int Port { get; set; }
        string UserName { get; set; }
        string Password { get; set; }
        string AutoSearchStatusText { get; set; }
        string InformationMessage { get; set; }
        bool IsSearchStarted { get; set; }
        bool IsAddCommandStarted { get; set; }
        int NewDeviceCount { get; set; }
        /// <summary>
        /// These two counts are read-only, unlike NewDeviceCount, which callers may also set.
        /// </summary>
        int PerimeterDeviceCount { get; }
        int DeviceInPerimeterSearchResult { get; }

        ObservableCollection<DeviceInfoViewModel> DeviceSearchResult { get; set; }

        ObservableCollection<BusinessLogic.Security.Interfaces.IPasswordsRecord> DefaultPasswordCollection { get; }

        string Login { get; set; }
        string DefaultPassword { get; set; }
        bool IsSelectedHandleTab { get; set; }
        bool IsFirstSearch { get; set; }

        /// <summary>
        /// These are plain methods rather than commands, so the view or another view model calls
        /// them directly.
        /// </summary>
        void FillManualAddparameters();
        void AddPasswordAndLogin();

        DelegateCommand StopSearchCommand { get; }

        DelegateCommand SavePasswordsCommand { get; }
        BusinessLogic.Security.Interfaces.IPasswordsRecord SelectedPasswordsRecord { get; set; }
        bool IsPasswordGridModified { get; set; }
        int CamerasCount { get; }
        int VrCount { get; }
        event EventHandler<MessageBoxEventArgs> OnMessageBoxShow;
    }
}
