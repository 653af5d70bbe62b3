/*
 * Backs the view for adding devices to the system perimeter, editing stored default logins and
 * passwords, removing devices and editing the channel group tree. An auto search is started on the
 * singleton DeviceManager and stopped by a 10-second timer. Each found device arrives through
 * NewDevice, is moved onto the UI thread, checked against the perimeter and added once to
 * DeviceSearchResult. Adding, either of the selected search rows on a Task or of one manual entry
 * on its own Thread, calls StartAddDevice on the perimeter and sets _addDeviceCount to the number
 * of completion events expected. SystemPerimeter_AddCompletedEvent counts that number down under a
 * static lock, and 60-second timers cancel an add that has not finished. Every add shares one
 * CancellationTokenSource, which each new add replaces and the cancel commands cancel.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using DevExpress.Xpf.Mvvm;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Threading;
using NLog;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemLog;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using Entities.DeviceOriented;
using System.Windows.Threading;
using System.Collections;
using JALTEVIK.ViewModels.Surveillance;
using System.Linq;
using System.ComponentModel;
using System.Globalization;
using JALTEVIK.BusinessLogic.Security.Interfaces;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// Keeps the busy flag IsAddCommandStarted, the search flag IsSearchStarted and the counters
    /// that the view binds to. Perimeter changes come back through collection events, so the row
    /// statuses and counts are refreshed.
    /// </summary>
    public class AddDeviceViewModel : ViewModelBase, IAddDeviceViewModel
    {
        #region const

        /// <summary>
        /// Length of one auto search. StartSearch restarts the timer, and its tick calls
        /// StopSearch.
        /// </summary>
        private const int StopSearchIntervalSec = 10;
        /// <summary>
        /// Time limit for both the manual and the bulk add timers. If the add has not brought
        /// _addDeviceCount to zero when it runs out, the tick cancels the add.
        /// </summary>
        private const int AddProcessIntervalSec = 60;

        #endregion

        #region Private fields

        private IDeviceTreeViewModel _deviceTreeViewModel;
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly ISystemLog _systemLog;
        private readonly IPasswordsForAuthenticationRepository _passwordsForAuthenticationRepository;
        /// <summary>
        /// DispatcherTimer ticks on the dispatcher of the thread that built the view model. This is
        /// why the tick handlers can change bound properties directly.
        /// </summary>
        private readonly DispatcherTimer _searchTimer = new DispatcherTimer();
        private readonly DispatcherTimer _addProcessTimer = new DispatcherTimer();
        private readonly DispatcherTimer _addSelectedDeviceCommandTimer = new DispatcherTimer();
        /// <summary>
        /// Stays true until the first StartSearch, so the view can tell "never searched" apart from
        /// "searched and found nothing".
        /// </summary>
        private bool _isFirstSearch = true;
        /// <summary>
        /// Replaced by a new source at the start of every manual or bulk add. Cancel commands
        /// cancel whichever source is current, so one cancel reaches only the latest add.
        /// </summary>
        private CancellationTokenSource _cancellationTokenSource = new CancellationTokenSource();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private RelayCommand<object> _setSelectedGroupTreeItemCommand;
        private DelegateCommand<object> _addChannelToSelectedGroupCommand;
        private DelegateCommand _startSearchCommand;
        private DelegateCommand _addSelectedDeviceCommand;
        private BackgroundWorker _manualAddDeviceWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
        /// <summary>
        /// Number of add-completion events still expected for the current add. It is written by the
        /// add methods and lowered in SystemPerimeter_AddCompletedEvent under Lock. Reaching zero
        /// ends the add.
        /// </summary>
        private int _addDeviceCount;
        private DelegateCommand _manualAddDeviceCommand;
        private Thread _manualAddThread;
        private RelayCommand _cancelManualAddCommand;
        private RelayCommand _cancelAddSelectedDevicesCommand;
        /// <summary>
        /// Starts as an empty list, so AddSelectedDeviceCommandCanExecute sees a count of zero
        /// before the view supplies its selection.
        /// </summary>
        private IList _selectedAutoSearchItemsList = new List<DeviceInfoViewModel>();
        private DelegateCommand<IList> _removeGropsCommand;
        private DelegateCommand _newGropCommand;
        private object _selectedChannelGroupTreeItem;
        private string _deviceName;
        private string _ipAdress;
        private int _port;
        private string _userName;
        private string _password;
        private bool _isSearchStarted;
        private bool _isAddCommandStarted;
        private int _newDeviceCount;
        private ObservableCollection<DeviceInfoViewModel> _deviceSearchResult;
        private string _login;
        private string _defaultPassword;

        #endregion

        /// <summary>
        /// The order in the constructor matters: timers and handlers are wired before any search or
        /// add can run. DeviceSearchResult is created before its CollectionChanged handler is
        /// attached.
        /// </summary>
        public AddDeviceViewModel(IDeviceTreeViewModel deviceTreeViewModel, ISystemPerimeter systemPerimeter, ISystemLog systemLog, IPasswordsForAuthenticationRepository passwordsForAuthenticationRepository)
        {
            _deviceTreeViewModel = deviceTreeViewModel;
            _systemPerimeter = systemPerimeter;
            _systemLog = systemLog;
            _passwordsForAuthenticationRepository = passwordsForAuthenticationRepository;
            // Completion events may be raised on any thread. The handler moves UI work through the
            // dispatcher itself.
            _systemPerimeter.AddCompletedEvent += SystemPerimeter_AddCompletedEvent;
            _addSelectedDeviceCommandTimer.Interval = new TimeSpan(0, 0, 0, AddProcessIntervalSec);
            _addSelectedDeviceCommandTimer.Tick += _addSelectedDeviceCommandTimer_Tick;
            _searchTimer.Interval = new TimeSpan(0, 0, 0, StopSearchIntervalSec);
            _searchTimer.Tick += SearchTimeElapsed;
            DeviceSearchResult = new ObservableCollection<DeviceInfoViewModel>();
            DeviceSearchResult.CollectionChanged += DeviceSearchResult_CollectionChanged;

            _addProcessTimer.Interval = new TimeSpan(0, 0, 0, AddProcessIntervalSec);
            _addProcessTimer.Tick += _addProcessTimer_Tick;

            // NewDevice comes from the shared DeviceManager singleton, so devices found by any
            // search started there reach this view model.
            Singleton<DeviceManager>.Instance.NewDevice += OnNewDeviceFound;
            // The perimeter collection only raises change events when it really is an
            // ObservableCollection<IDevice>. With any other type, PerimeterDeviceCount and the row
            // statuses are not refreshed on perimeter changes.
            var devs = _systemPerimeter.DeviceCollection as ObservableCollection<IDevice>;
            if (devs != null)
                devs.CollectionChanged += deviceCollection_CollectionChanged;

            // Initial port shown in the manual add form. ManualAddDevice refuses only port 0, so 1
            // passes its check.
            _port = 1;

            DefaultPasswordCollection = new ObservableCollection<IPasswordsRecord>();

            // The records are loaded into the observable collection once. The grid edits these
            // same objects, and SaveDefaultPasswordsCollection writes them back.
            foreach (IPasswordsRecord record in _passwordsForAuthenticationRepository.GetEntities())
            {
                DefaultPasswordCollection.Add(record);
            }
        }

        private DelegateCommand _savePasswordsCommand;
        public DelegateCommand SavePasswordsCommand
        {
            get
            {
                // Built on first access. Its CanExecute reads IsPasswordGridModified, so Save is
                // enabled only after the grid is marked modified.
                return _savePasswordsCommand
                    ?? (_savePasswordsCommand = new DelegateCommand(SaveDefaultPasswordsCollection, SavePasswordsCanExecuteMethod, true));
            }
        }

        private bool SavePasswordsCanExecuteMethod()

        {
            return IsPasswordGridModified;
        }

        private bool _isPasswordGridModified;
        /// <summary>
        /// Enables SavePasswordsCommand. SaveDefaultPasswordsCollection resets it to false after
        /// writing.
        /// </summary>
        public bool IsPasswordGridModified
        {
            get { return _isPasswordGridModified; }
            set
            {
                _isPasswordGridModified = value;
                RaisePropertyChanged("IsPasswordGridModified");
            }
        }

        /// <summary>
        /// Writes every record back, not only the edited ones. With three records there are three
        /// Update calls, whatever was changed.
        /// </summary>
        public void SaveDefaultPasswordsCollection()
        {
            foreach (IPasswordsRecord record in DefaultPasswordCollection)
            {
                _passwordsForAuthenticationRepository.Update(record);
            }

            IsPasswordGridModified = false;
        }

        private IPasswordsRecord _selectedPasswordsRecord;

        public IPasswordsRecord SelectedPasswordsRecord
        {
            get
            {
                return _selectedPasswordsRecord;
            }
            set
            {
                _selectedPasswordsRecord = value;
                RaisePropertyChanged("SelectedPasswordsRecord");
            }
        }

        /// <summary>
        /// Selection of the password grid. AddPasswordAndLogin reads it when exactly one record is
        /// selected.
        /// </summary>
        IList _selectedItemsPasswords = new List<IPasswordsRecord>();
        public IList SelectedLogins
        {
            get
            {
                return _selectedItemsPasswords;
            }
            set
            {
                _selectedItemsPasswords = value;
                RaisePropertyChanged("SelectedLogins");
            }
        }

        public IDeviceTreeViewModel DeviceTreeViewModel
        {
            get { return _deviceTreeViewModel; }
        }

        public IList SelectedAutoSearchItems
        {
            get { return _selectedAutoSearchItemsList; }
            set
            {
                _selectedAutoSearchItemsList = value;
                RaisePropertyChanged("SelectedAutoSearchItems");
            }
        }

        public object SelectedChannelGroupTreeItem
        {
            get { return _selectedChannelGroupTreeItem; }
            set
            {
                _selectedChannelGroupTreeItem = value;
                RaisePropertyChanged("SelectedChannelGroupTreeItem");
            }
        }

        List<Thread> _startedThreadList = new List<Thread>();

        public List<Thread> StartedThreadList
        {
            get { return _startedThreadList; }
            set { _startedThreadList = value; }
        }


        public string DeviceName
        {
            get { return _deviceName; }
            set
            {
                _deviceName = value;
                RaisePropertyChanged("DeviceName");
            }
        }

        public string IpAdress
        {
            get { return _ipAdress; }
            set
            {
                _ipAdress = value;
                RaisePropertyChanged("IpAdress");
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                RaisePropertyChanged("Port");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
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

        private string _autoSearchStatusText;
        public string AutoSearchStatusText
        {
            get { return _autoSearchStatusText; }
            set
            {
                _autoSearchStatusText = value;
                RaisePropertyChanged("AutoSearchStatusText");
            }
        }

        private string _informationMessage;
        public string InformationMessage
        {
            get { return _informationMessage; }
            set
            {
                _informationMessage = value;
                RaisePropertyChanged("InformationMessage");
            }
        }

        public bool IsSearchStarted
        {
            get { return _isSearchStarted; }
            set
            {
                _isSearchStarted = value;
                RaisePropertyChanged("IsSearchStarted");
            }
        }

        public bool IsAddCommandStarted
        {
            get { return _isAddCommandStarted; }
            set
            {
                _isAddCommandStarted = value;
                RaisePropertyChanged("IsAddCommandStarted");
            }
        }

        public int NewDeviceCount
        {
            get { return _newDeviceCount; }
            set
            {
                _newDeviceCount = value;
                RaisePropertyChanged("NewDeviceCount");
            }
        }

        /// <summary>
        /// The rows whose device is not yet in the perimeter.
        /// </summary>
        private void UpdateNewDeviceCount()
        {
            // Example: five rows of which two are already in the perimeter gives 3.
            // DeviceInPerimeterSearchResult gives the other 2.
            NewDeviceCount = DeviceSearchResult.Count(d => !d.AlreadyInPerimeter);
        }

        /// <summary>
        /// Reading this property also raises change notifications for CamerasCount and VrCount.
        /// When deviceCollection_CollectionChanged refreshes it, the binding re-reads all three
        /// counts.
        /// </summary>
        public int PerimeterDeviceCount
        {
            get
            {
                RaisePropertyChanged("CamerasCount");
                RaisePropertyChanged("VrCount");                
                return _systemPerimeter.DeviceCollection.Count();
            }
        }

        public int CamerasCount
        {
            get
            {
                // A device counts as a camera when it has exactly one channel. Example: devices
                // with 1, 1, 4 and 0 channels give 2 cameras.
                return _systemPerimeter.DeviceCollection.Count(x => x.Channels.Count() == 1);
            }
        }

        public int VrCount
        {
            // Everything that is not a camera, including devices with no channels. In the example
            // above, 4 − 2 = 2.
            get { return _systemPerimeter.DeviceCollection.Count() - CamerasCount; }
        }

        public ObservableCollection<DeviceInfoViewModel> DeviceSearchResult
        {
            get { return _deviceSearchResult; }
            set
            {
                _deviceSearchResult = value;
                RaisePropertyChanged("DeviceSearchResult");
            }
        }

        public ObservableCollection<IPasswordsRecord> DefaultPasswordCollection { get; set; }

        public string Login
        {
            get { return _login; }
            set
            {
                _login = value;
                RaisePropertyChanged("Login");
            }
        }

        public string DefaultPassword
        {
            get { return _defaultPassword; }
            set
            {
                _defaultPassword = value;
                RaisePropertyChanged("DefaultPassword");
            }
        }

        public bool IsSelectedHandleTab { get; set; }

        public bool IsFirstSearch
        {
            get { return _isFirstSearch; }
            set
            {
                _isFirstSearch = value;
                RaisePropertyChanged("IsFirstSearch");
            }
        }

        /// <summary>
        /// Rows whose device is already in the perimeter. It is re-raised when either the search
        /// results or the perimeter change.
        /// </summary>
        public int DeviceInPerimeterSearchResult { get { return DeviceSearchResult.Count(x => x.AlreadyInPerimeter); } }
        /// <summary>
        /// Static, so one lock serializes completion events across all instances of this view
        /// model, not only within one.
        /// </summary>
        private static object Lock = new object();
        /// <summary>
        /// Called by the perimeter for each finished add, and by TryStartAddDevice with Sucessful
        /// false when StartAddDevice throws.
        /// </summary>
        private void SystemPerimeter_AddCompletedEvent(object sender, AddCompletedEventEventArgs e)
        {
            lock (Lock)
            {
                // Every completion event lowers the count, whether it succeeded or failed. When
                // the count reaches zero, the add is over: the busy flag is cleared and both
                // time-outs are stopped.
                _addDeviceCount--;
                if (e.Sucessful)
                {
                    // On success, the tree selection is cleared and the matching search row is
                    // marked as in the perimeter, both on the UI thread.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                        {
                            _deviceTreeViewModel.SelectedItems.Clear();
                            if (DeviceSearchResult != null)
                            {
                                try
                                {
                                    // First throws when no row has the same IP and port, for
                                    // example after the search list was cleared. The empty catch
                                    // then leaves the rows unchanged and the success message is
                                    // still shown.
                                    var deviceFind = DeviceSearchResult?.First(i => i.IpAddress == e.Device.IP && i.Port == e.Device.Port);
                                    if (deviceFind != null)
                                        deviceFind.AlreadyInPerimeter = true;
                                }
                                catch (Exception)
                                {
                                }
                            }
                            RaiseMessageBoxShow(Resources.MessageBox_AddDeviceSuccess, Resources.MessageBox_Caption_AddDeviceSuccess);
                        });
                }
                else
                {
                    // Unlike the success branch, this message is raised on the thread that
                    // delivered the event, not through the dispatcher.
                    RaiseMessageBoxShow(Resources.MessageBox_AddDeviceError, Resources.MessageBox_Caption_AddDeviceError);
                }
                // The UI flag is set through the dispatcher, but the timers are stopped directly on
                // the thread that raised the event.
                if (_addDeviceCount == 0)
                {
                    DispatcherHelper.CheckBeginInvokeOnUI(() => IsAddCommandStarted = false);
                    _addSelectedDeviceCommandTimer.Stop();
                    _addProcessTimer.Stop();
             }
            }
        }

        /// <summary>
        /// Bulk add time-out: after 60 seconds it cancels the token and the perimeter's pending
        /// adds, and clears the busy flag.
        /// </summary>
        void _addSelectedDeviceCommandTimer_Tick(object sender, EventArgs e)
        {
            _cancelAddSelectedDevicesCommandExecute();
        }

        /// <summary>
        /// Any perimeter change re-checks every search row against the perimeter and raises the
        /// counts. This keeps AlreadyInPerimeter in step after adds and removals.
        /// </summary>
        void deviceCollection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("PerimeterDeviceCount");
            UpdateDeviceStatuses();
            RaisePropertyChanged("DeviceInPerimeterSearchResult");
        }

        void DeviceSearchResult_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("DeviceInPerimeterSearchResult");
        }

        /// <summary>
        /// Manual add time-out: the same cancel as the user's Cancel button.
        /// </summary>
        void _addProcessTimer_Tick(object sender, EventArgs e)
        {
            CancelManualAddCommandExecute();
        }

        /// <summary>
        /// This runs on the _manualAddThread thread, not the UI thread. The count is set to 1 because a manual
        /// add expects a single completion event.
        /// </summary>
        void _manualAddDeviceWorker_DoWork()
        {
            _addDeviceCount = 1;
            // This is set from the worker thread, so the property change notification is raised
            // off the UI thread. ManualAddDevice has already set it on the UI thread.
            IsAddCommandStarted = true;
            // The form fields are read here on the background thread, with the values they have
            // when the thread runs.
            var dsi = new DeviceSearchInfo(IpAdress, Port, UserName, Password);
            var dev = Singleton<DeviceManager>.Instance.GetDevice(dsi);
            // Replaces the source that the cancel commands use. A cancel issued before this line
            // reaches the previous source, not this add.
            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;
            // An empty or null DeviceName makes the device's IP its name.
            dev.Name = string.IsNullOrEmpty(DeviceName) ? dev.IP : DeviceName;
            TryStartAddDevice(dev, cancellationToken);
        }

        private void TryStartAddDevice(IDevice dev, CancellationToken cancellationToken, IEnumerable<IPasswordsRecord> defaultPasswords = null)
        {
            // A failure to start is recorded in the system log, not thrown, so neither a
            // background thread nor the add task ends with an unhandled exception. It then ends on
            // the UI thread as a failed add does, so the count falls and the user is told.
            try
            {
                // A manual add passes null for the default passwords. The bulk add passes
                // DefaultPasswordCollection so the perimeter can try the stored logins.
                _systemPerimeter.StartAddDevice(dev, defaultPasswords, cancellationToken);
            }
            catch (Exception)
            {
                _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.SystemMessages_AddDeviceError, AccountHelper.CurrentUserIdentityName,
                                  new[] { dev.IP, dev.Port.ToString(CultureInfo.InvariantCulture) }, dev, null);
                // The failed completion is posted to the UI dispatcher, so it runs later on the UI
                // thread, under the same lock and counter as real completion events.
                DispatcherHelper.UIDispatcher.BeginInvoke(DispatcherPriority.Normal,
                    new Action(() => SystemPerimeter_AddCompletedEvent(_systemPerimeter, new AddCompletedEventEventArgs(false, dev))));
            }
        }

        void SearchTimeElapsed(object sender, EventArgs e)
        {
            StopSearch();
        }

        /// <summary>
        /// Runs on whichever thread DeviceManager raises the event. The checks before the
        /// dispatcher call drop entries with a blank address or port 0.
        /// </summary>
        void OnNewDeviceFound(object sender, SearchDevicesEventArgs e)
        {
            if (string.IsNullOrEmpty(e.DeviceSearchInfo.IpAddress) || string.IsNullOrWhiteSpace(e.DeviceSearchInfo.IpAddress)
                || e.DeviceSearchInfo.Port == 0)
                return;
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                var model = new DeviceInfoViewModel(e.DeviceSearchInfo);
                // Rows are unique by IP alone: the same address found again with a different port
                // is ignored, and the first port found is kept.
                if (DeviceSearchResult.Any(existing => existing.IpAddress == model.IpAddress))
                    return;
                // The perimeter is matched by both IP and port, so the same IP with another port
                // counts as new.
                var dev = CheckDeviceIsInPerimeter(model.IpAddress, model.Port);
                model.AlreadyInPerimeter = dev != null;
                DeviceSearchResult.Add(model);
                // The status text shows the running total of rows, which counts both new devices
                // and those already in the perimeter.
                AutoSearchStatusText = string.Format("Устройств найдено: {0}", DeviceSearchResult.Count);
                UpdateNewDeviceCount();
            });
        }
        /// <summary>
        /// Returns the perimeter device with this IP and port, or null. An exception while
        /// enumerating is also turned into null, which callers treat as "not in the perimeter".
        /// </summary>
        private IDevice CheckDeviceIsInPerimeter(string ip, int port)
        {
            try
            {
                return _systemPerimeter.DeviceCollection.FirstOrDefault(device => device.IP == ip && device.Port == port);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Enabled only while no search is running. StopSearchCommand is its mirror.
        /// </summary>
        public DelegateCommand StartSearchCommand
        {
            get
            {
                return _startSearchCommand
                    ?? (_startSearchCommand = new DelegateCommand(StartSearch, () => !IsSearchStarted));
            }
        }

        private DelegateCommand _stopSearchCommand;
        public DelegateCommand StopSearchCommand
        {
            get
            {
                return _stopSearchCommand
                    ?? (_stopSearchCommand = new DelegateCommand(StopSearch, () => IsSearchStarted));
            }
        }

        internal void StartSearch()
        {
            // The new-device counter is reset before the guard, so it drops to 0 even when a
            // search is already running.
            NewDeviceCount = 0;
            if (IsSearchStarted) return;
            IsFirstSearch = false;
            IsSearchStarted = true;
            // Stop then Start restarts the full 10-second countdown.
            _searchTimer.Stop();
            _searchTimer.Start();
            // Old rows are cleared before the search begins, so results of two searches never mix.
            DeviceSearchResult.Clear();
            Singleton<DeviceManager>.Instance.StartSearchDevices();
        }

        /// <summary>
        /// Also called by the search timer's tick. Errors from DeviceManager are logged and
        /// swallowed, so IsSearchStarted is always cleared.
        /// </summary>
        private void StopSearch()
        {
            _searchTimer.Stop();
            try
            {
                Singleton<DeviceManager>.Instance.StopSearchDevices();
            }
            catch (Exception ex)
            {
                Logger.Error("Ошибка во время прекращения поиска устройств. {0}", ex.Message);
            }
            IsSearchStarted = false;
        }

        public DelegateCommand AddSelectedDeviceCommand
        {
            get
            {
                return _addSelectedDeviceCommand
                    ?? (_addSelectedDeviceCommand = new DelegateCommand(AddSelectedDevices, AddSelectedDeviceCommandCanExecute, true));
            }
        }

        private bool AddSelectedDeviceCommandCanExecute()
        {
            // Only the DeviceInfoViewModel rows of the view's selection list count.
            var selectedNotExistItems = SelectedAutoSearchItems.OfType<DeviceInfoViewModel>().Where(d => !d.AlreadyInPerimeter);
            // Materialized once, so the Where filter is not enumerated again by Any.
            var deviceInfoViewModels = selectedNotExistItems as DeviceInfoViewModel[] ?? selectedNotExistItems.ToArray();
            // True only when no add is running and at least one selected row is not yet in the
            // perimeter.
            return !IsAddCommandStarted && SelectedAutoSearchItems != null && SelectedAutoSearchItems.Count > 0 && deviceInfoViewModels.Any();
        }

        /// <summary>
        /// Adds each selected row not yet in the perimeter. The counter is set before the task
        /// starts so that completion events count down from the full number.
        /// </summary>
        private void AddSelectedDevices()
        {
            var selectedNotExistItems = SelectedAutoSearchItems.OfType<DeviceInfoViewModel>().Where(d => !d.AlreadyInPerimeter);
            var deviceInfoViewModels = selectedNotExistItems as DeviceInfoViewModel[] ?? selectedNotExistItems.ToArray();

            _cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = _cancellationTokenSource.Token;
            // Example: three selected rows, one already in the perimeter, give a count of 2, so
            // two completion events end the add.
            _addDeviceCount = deviceInfoViewModels.Count();
            var task = new Task(() =>
            {
                foreach (var item in deviceInfoViewModels)
                {
                    // Checked again inside the task: a device that joined the perimeter after
                    // selection is logged and skipped instead of being added twice.
                    if (CheckDeviceIsInPerimeter(item.IpAddress, item.Port) != null)
                    {
                        _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.SystemMessages_AddDeviceError,
                                                AccountHelper.CurrentUserIdentityName,
                                                new[] { item.IpAddress, item.Port.ToString(CultureInfo.InvariantCulture) });
                        continue;
                    }
                    IDevice dev = Singleton<DeviceManager>.Instance.GetDevice(item.DeviceInfo);

                    TryStartAddDevice(dev, cancellationToken, DefaultPasswordCollection);
                }
            }, cancellationToken);
            // With no candidates, no task or timer starts and the busy flag stays clear.
            if (_addDeviceCount > 0)
            {
                IsAddCommandStarted = true;
                task.Start();
                _addSelectedDeviceCommandTimer.Start();
            }
        }

        /// <summary>
        /// Recomputes AlreadyInPerimeter for every row from the current perimeter, then the
        /// new-device count.
        /// </summary>
        private void UpdateDeviceStatuses()
        {
            foreach (DeviceInfoViewModel item in DeviceSearchResult)
            {
                IDevice dev = CheckDeviceIsInPerimeter(item.IpAddress, item.Port);
                item.AlreadyInPerimeter = dev != null;
            }
            UpdateNewDeviceCount();
        }

        private DelegateCommand<IList> _removeDeviceCommand;

        public DelegateCommand<IList> RemoveDeviceCommand
        {
            get { return _removeDeviceCommand ?? (_removeDeviceCommand = new DelegateCommand<IList>(RemoveDeviceCommandAction, CanExecuteRemoveDeviceCommand, true)); }
        }

        private bool CanExecuteRemoveDeviceCommand(IList o)
        {
            // The command parameter is ignored. Enabling depends only on whether the device tree
            // selection holds any device.
            return DeviceTreeViewModel.SelectedItems.Any(x => x is IDeviceViewModel);
        }

        /// <summary>
        /// Works on the tree's own selection, not on the passed list, and only after the user
        /// confirms with Yes.
        /// </summary>
        private void RemoveDeviceCommandAction(IList items)
        {
            if (MessageBox.Show("Устройства, все их каналы и настройки будут удалены." +
                                      " Подтвердите удаление.", "Удаление уcтройств из периметра системы",
                     MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;
            var selectedObjects = DeviceTreeViewModel.SelectedItems.OfType<IDeviceViewModel>().ToList();
            // The selection is copied first, so the loop does not enumerate SelectedItems while
            // devices are being removed. Statuses are refreshed after each removal.
            foreach (var selectedObject in selectedObjects.ToArray())
            {
                _systemPerimeter.RemoveDevice(selectedObject.DeviceModel);
                UpdateDeviceStatuses();
            }
        }

        public DelegateCommand ManualAddDeviceCommand
        {
            get
            {
                return _manualAddDeviceCommand
                    ?? (_manualAddDeviceCommand = new DelegateCommand(ManualAddDevice, ManualAddCommandCanExecute, true));
            }
        }

        private bool ManualAddCommandCanExecute()
        {
            return !IsAddCommandStarted;
        }

        private void ManualAddDevice()
        {
            // User name, address and a non-zero port are required. An empty password is accepted.
            if ((string.IsNullOrWhiteSpace(UserName) || string.IsNullOrWhiteSpace(IpAdress) || Port == 0))
            {
                RaiseMessageBoxShow(Resources.MessageBox_AddDeviceError, Resources.MessageBox_Caption_AddDeviceError);
                return;
            }

            // An IP and port already in the perimeter are refused with the "exists" message and
            // logged as an add error.
            if (CheckDeviceIsInPerimeter(IpAdress, Port) != null)
            {
                RaiseMessageBoxShow(Resources.MessageBox_AddDeviceExist, Resources.MessageBox_Caption_AddDeviceExist);
                _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.SystemMessages_AddDeviceError,
                                  AccountHelper.CurrentUserIdentityName, new[] { IpAdress, Port.ToString() });
                return;
            }
            IsAddCommandStarted = true;
            // The add runs on a new thread, and the 60-second timer starts at the same time, so a
            // device that hangs is cancelled.
            _manualAddThread = new Thread(_manualAddDeviceWorker_DoWork);
            _manualAddThread.Start();
            _addProcessTimer.Start();
        }

        public event EventHandler<MessageBoxEventArgs> OnMessageBoxShow;

        /// <summary>
        /// Messages are shown only while the handle tab is selected and someone has subscribed.
        /// Otherwise they are dropped without notice.
        /// </summary>
        private void RaiseMessageBoxShow(string message, string caption)
        {
            if (IsSelectedHandleTab && OnMessageBoxShow != null)
                OnMessageBoxShow(this, new MessageBoxEventArgs(message, caption));
        }

        public RelayCommand CancelManualAddCommand
        {
            get
            {
                return _cancelManualAddCommand
                    ?? (_cancelManualAddCommand = new RelayCommand(CancelManualAddCommandExecute, () => IsAddCommandStarted));
            }
        }

        private void CancelManualAddCommandExecute()
        {
            // The timers are stopped first, so a cancel by the user is not followed by a second one
            // from a timer. The button is enabled during a bulk add too, which the token ends.
            _addProcessTimer.Stop();
            _addSelectedDeviceCommandTimer.Stop();
            // The token ends the add where it waits on the device; the abort ends the thread of a
            // manual add, if one was started.
            _cancellationTokenSource.Cancel();
            _manualAddThread?.Abort();
            // The busy flag is cleared at once. Completion events for the cancelled add may still
            // arrive later and lower the counter.
            IsAddCommandStarted = false;
        }

        public RelayCommand CancelAddSelectedDevicesCommand
        {
            get
            {
                return _cancelAddSelectedDevicesCommand
                    ?? (_cancelAddSelectedDevicesCommand = new RelayCommand(_cancelAddSelectedDevicesCommandExecute));
            }
        }

        private void _cancelAddSelectedDevicesCommandExecute()
        {
            _addSelectedDeviceCommandTimer.Stop();
            _addProcessTimer.Stop();
            InterruptSelectedAddDeviceCommand();
        }

        private void InterruptSelectedAddDeviceCommand()
        {
            // Cancels the token passed to StartAddDevice for the current add, and asks the
            // perimeter to drop its pending adds.
            _cancellationTokenSource.Cancel();
            _systemPerimeter.CancelAddDevices();
            IsAddCommandStarted = false;
        }

        public void FillManualAddparameters()
        {
            // Acts only when exactly one row is selected. It fills address and port from that row
            // and sets fixed default credentials.
            if (SelectedAutoSearchItems.Count == 1)
            {
                var item = SelectedAutoSearchItems[0];
                var device = item as DeviceInfoViewModel;
                if (device == null) return;
                IpAdress = device.IpAddress;
                Port = device.Port;
                UserName = "admin";
                Password = "admin";
            }
        }

        public void AddPasswordAndLogin()
        {
            // Acts only when exactly one password record is selected, copying its login and
            // password into the edit fields.
            if (SelectedLogins.Count == 1)
            {
                var item = SelectedLogins[0];
                var ps = item as IPasswordsRecord;
                if (ps == null) return;
                Login = ps.Login;
                DefaultPassword = ps.Password;
            }
        }

        public RelayCommand<object> SetSelectedGroupTreeItemCommand
        {
            get
            {
                return _setSelectedGroupTreeItemCommand
                    ?? (_setSelectedGroupTreeItemCommand = new RelayCommand<object>(SetSelectedGroupTreeItemCommandExecute));
            }
        }

        /// <summary>
        /// The stored item becomes the target of AddChannelToSelectedGroup and
        /// NewGropCommandExecute.
        /// </summary>
        private void SetSelectedGroupTreeItemCommandExecute(object o)
        {
            SelectedChannelGroupTreeItem = o;
        }

        public DelegateCommand<object> AddChannelToSelectedGroupCommand
        {
            // Enabled only when the parameter is a channel and the selected tree item is a channel
            // group.
            get { return _addChannelToSelectedGroupCommand ?? (_addChannelToSelectedGroupCommand = new DelegateCommand<object>(AddChannelToSelectedGroup, o => o is IChannel && SelectedChannelGroupTreeItem is ChannelGroup, true)); }
        }

        private void AddChannelToSelectedGroup(object channel)
        {
            // The channel is wrapped before it goes into the group. The null check is repeated
            // because the selection can change after CanExecute.
            var group = SelectedChannelGroupTreeItem as ChannelGroup;
            if (group != null)
                @group.Add(new ChannelWrapper(channel as IChannel));
        }

        public DelegateCommand<IList> RemoveGropsCommand
        {
            get { return _removeGropsCommand ?? (_removeGropsCommand = new DelegateCommand<IList>(RemoveGropsCommandExecute, true)); }
        }

        private void RemoveGropsCommandExecute(IList list)
        {
            // Removes only after the user confirms with Yes. Entries that are not channel tree
            // items are skipped.
            if (MessageBox.Show("Выделенные элементы и их дочерние элементы будут удалены." +
                                      " Подтвердите удаление.", "Удаление элементов из дерева групп каналов",
                     MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

            // The selection is copied into an array first, so the loop does not enumerate the
            // bound list while items remove themselves.
            var items = new object[list.Count];
            int i = 0;
            foreach (var item in list)
            {
                items[i] = item;
                i++;
            }

            foreach (var item in items)
            {
                var chanTreeItem = item as IChannelTreeItem;
                if (chanTreeItem != null)
                    chanTreeItem.Remove();
            }
        }

        public DelegateCommand NewGropCommand
        {
            get
            {
                return _newGropCommand ??
                  (_newGropCommand =
                      new DelegateCommand(NewGropCommandExecute, SelectedChannelGroupTreeItem is ChannelGroup));
            }
        }

        /// <summary>
        /// A new group goes under the selected group, or under the tree's root when no group is
        /// selected.
        /// </summary>
        private void NewGropCommandExecute()
        {
            var group = SelectedChannelGroupTreeItem as ChannelGroup;
            if (group != null)
                @group.Add(new ChannelGroup("Новая группа"));
            else
                ChannelGroupTree.Instance.Root.Add(new ChannelGroup("Новая группа"));
        }
    }
}
