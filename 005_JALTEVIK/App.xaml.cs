using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Windows;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Archive.ManualRecordController;
using JALTEVIK.BusinessLogic.Repository;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.Data;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.AlarmRules;
using JALTEVIK.ViewModels.AlarmWindow;
using JALTEVIK.ViewModels.Archive;
using JALTEVIK.ViewModels.Archive.Interface;
using JALTEVIK.ViewModels.Controls.DownloadArchive;
using JALTEVIK.ViewModels.Controls.Utils;
using JALTEVIK.ViewModels.DeviceArchive;
using JALTEVIK.ViewModels.DeviceConfig;
using JALTEVIK.ViewModels.Security;
using JALTEVIK.ViewModels.Security.Interface;
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.ViewModels.SystemLog;
using JALTEVIK.ViewModels.SystemTab;
using JALTEVIK.ViewModels.SystemTab.Interface;
using JALTEVIK.Views;

namespace JALTEVIK
{
    /// <summary>
    /// The start: database, the real classes in SimpleIoc, the services that run by themselves,
    /// the login and then the main window.
    /// </summary>
    public partial class App : Application
    {
        private readonly SimpleIoc _ioc = SimpleIoc.Default;
        private LoginWindow _loginWindow;
        private Window _mainWindow;

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            DispatcherHelper.Initialize();

            int port;
            if (int.TryParse(ConfigurationManager.AppSettings["DeviceSearchPort"], out port))
                ApplicationSettings.DeviceSearchPort = port;
            bool integration;
            if (bool.TryParse(ConfigurationManager.AppSettings["EnableIntegration"], out integration))
                ApplicationSettings.EnableIntegration = integration;
            JalteVikDatabase.CreateIfMissing(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JalteVik.db"));
            MarkSession(true);

            Register();
            ServiceLocator.SetLocatorProvider(() => Locator.Instance);
            StartServices();

            var account = _ioc.GetInstance<IAccountViewModel>();
            account.LoggedIn += (sender, args) => ShowMainWindow();
            account.LoggedOut += (sender, args) => ShowLogin();
            account.AutoLoginCommand.Execute(null);
            if (_mainWindow == null)
                ShowLogin();
        }

        /// <summary>A new device tree for each asker (every window and screen has its own selection).</summary>
        private IDeviceTreeViewModel Tree()
        {
            return _ioc.GetInstanceWithoutCaching<IDeviceTreeViewModel>();
        }

        private void Register()
        {
            // One instance of each (SimpleIoc keeps the first it makes).
            _ioc.Register<ISystemLog, SystemLogService>();
            _ioc.Register<ISystemPerimeter, SystemPerimeter>();
            _ioc.Register<IRepositoryManager, RepositoryManager>();
            _ioc.Register<IArchiveSettings, ArchiveSettings>();
            _ioc.Register<RecordPlanner>();
            _ioc.Register<IRecordPlanner>(() => _ioc.GetInstance<RecordPlanner>());
            _ioc.Register<IRecordService, RecordService>();
            _ioc.Register<IArchiveReserver, ArchiveReserver>();
            _ioc.Register<IRuleService, RuleService>();
            _ioc.Register<ISurveillanceGridManager, SurveillanceGridManager>();
            _ioc.Register<IRepository<IGridScheme>, GridSchemeRepository>();
            _ioc.Register<ISurveillanceSystemGridRepository, SurveillanceSystemGridRepository>();
            _ioc.Register<ISystemStateManager, SystemStateManager>();
            _ioc.Register<IBlockService, BlockService>();
            _ioc.Register<IUsersRepository, UsersRepository>();
            _ioc.Register<IAutorunSettingsRepository, AutorunSettingsRepository>();
            _ioc.Register<IPasswordsForAuthenticationRepository, PasswordsForAuthenticationRepository>();
            _ioc.Register<SystemLogCleaner>();
            _ioc.Register<ManualRecordControllerManager>();

            // The device tree: made anew for each asker (ViewModelFactory asks per window).
            _ioc.Register<IDeviceTreeViewModel, DeviceTreeViewModel>();

            _ioc.Register<IAccountViewModel, AccountViewModel>();
            _ioc.Register<IUsersViewModel>(() =>
            {
                var users = new UsersViewModel(_ioc.GetInstance<IUsersRepository>());
                users.UserDeleting += (sender, args) => users.DeleteCanceled = !Dialogs.Confirm("Удалить пользователя?");
                users.UserCreated += (sender, args) => Dialogs.Message("Пользователь создан.");
                users.UserUpdated += (sender, args) => Dialogs.Message("Пользователь сохранён.");
                users.PasswordChanged += (sender, args) => Dialogs.Message("Пароль изменён.");
                return users;
            });
            _ioc.Register<IAddDeviceViewModel>(() =>
            {
                var addDevice = new AddDeviceViewModel(Tree(), _ioc.GetInstance<ISystemPerimeter>(),
                    _ioc.GetInstance<ISystemLog>(), _ioc.GetInstance<IPasswordsForAuthenticationRepository>());
                addDevice.OnMessageBoxShow += (sender, args) => Dialogs.Message(args.Message, args.Caption);
                return addDevice;
            });
            _ioc.Register<IDeviceConfigViewModel>(() => new DeviceConfigViewModel(Tree()));
            _ioc.Register<IRecordModesViewModel>(() => new RecordModesViewModel(_ioc.GetInstance<ISystemPerimeter>(),
                _ioc.GetInstance<IArchiveSettings>(), _ioc.GetInstance<IRecordPlanner>(), _ioc.GetInstance<IRepositoryManager>()));
            _ioc.Register<ISchedulesViewModel, SchedulesViewModel>();
            _ioc.Register<IVideoArchiveViewModel, VideoArchiveViewModel>();
            _ioc.Register<ISnapshotArchiveViewModel, SnapshotArchiveViewModel>();
            // One verifier for the system screen and the settings container.
            _ioc.Register<IRecordFilesVerifierViewModel, RecordFilesVerifierViewModel>();
            _ioc.Register<IAutorunViewModel, AutorunViewModel>();
            _ioc.Register<ISystemSettingsViewModel, SystemSettingsViewModel>();
            _ioc.Register<ISystemLogSettingVm, SystemLogSettingVm>();
            _ioc.Register<ISystemLogVm, SystemLogVm>();
            _ioc.Register<ISessionLogSettingsViewModel, SessionLogSettingsViewModel>();
            _ioc.Register<ISessionLogViewModel>(() => new SessionLogViewModel(_ioc.GetInstance<ISystemLog>(),
                _ioc.GetInstance<ISessionLogSettingsViewModel>(), true));

            _ioc.Register<IAlarmRuleSettingsVm>(() =>
            {
                // Only the rule editor's tree lists the integration clients, the sources of external rules.
                var tree = Tree();
                if (ApplicationSettings.EnableIntegration)
                    tree.AddIntegrationClient();
                var rules = new AlarmRuleSettingsVm(_ioc.GetInstance<IRuleService>(), _ioc.GetInstance<IArchiveSettings>(), tree);
                rules.CopyEvent += (sender, args) =>
                {
                    var copy = new AlarmRulesCopyVm(rules.AlarmRulesVm, args.AlarmRuleVm, args.IsSelectedAll);
                    var window = Dialogs.Window(copy, copy.Title);
                    copy.SaveEvent += (s, e) => window.Close();
                    window.ShowDialog();
                };
                return rules;
            });
            _ioc.Register<IBusyIndicatorViewModel, BusyIndicatorViewModel>();
            _ioc.Register<IDeviceArchivePlayBackViewModel>(() => new DeviceArchivePlayBackViewModel(Tree(),
                _ioc.GetInstance<IBusyIndicatorViewModel>(), _ioc.GetInstance<IArchiveSettings>()));
            _ioc.Register<IAppSettingsViewModel, AppSettingsViewModel>();
            _ioc.Register<IViewModelFactory, ViewModelFactory>();
            _ioc.Register<IDownloadArchivePageControlVm>(() => new DownloadArchivePageControlVm(_ioc.GetInstance<ISystemPerimeter>(),
                _ioc.GetInstance<IRepositoryManager>(), _ioc.GetInstance<ISystemLog>(), new DownloadArchiveFragmentsVm()));
            _ioc.Register<IAlarmWindowVm, AlarmWindowVm>();
            _ioc.Register<IMainWindowViewModel, MainWindowViewModel>();
        }

        /// <summary>
        /// The parts that run by themselves: the perimeter connects to the stored devices as it is
        /// made (here, on the UI thread, whose context it keeps), the recording follows the plan,
        /// the log cleaner keeps the stored retention period.
        /// </summary>
        private void StartServices()
        {
            var perimeter = _ioc.GetInstance<ISystemPerimeter>();
            ChannelGroupTree.Instance = new ChannelGroupTree(perimeter);
            _ioc.GetInstance<IRecordService>();
            // The alarms reach the alarm window through the rule service (the window stays hidden until one comes).
            new AlarmWindow(_ioc.GetInstance<IAlarmWindowVm>());
            _ioc.GetInstance<SystemLogCleaner>().Start(_ioc.GetInstance<IRepositoryManager>().SystemLogSettingRepository.Load().KeepingDay);
        }

        private void ShowLogin()
        {
            if (_mainWindow != null)
                _mainWindow.Hide();
            _loginWindow = new LoginWindow { DataContext = _ioc.GetInstance<IAccountViewModel>() };
            _loginWindow.Closed += (sender, args) =>
            {
                if (_mainWindow == null || !_mainWindow.IsVisible)
                    Shutdown();
            };
            _loginWindow.Show();
        }

        private void ShowMainWindow()
        {
            if (_mainWindow == null)
            {
                _mainWindow = new MainWindow(_ioc.GetInstance<IMainWindowViewModel>());
                _mainWindow.Closed += (sender, args) => Shutdown();
            }
            MainWindow = _mainWindow;
            _mainWindow.Show();
            if (_loginWindow != null)
            {
                var login = _loginWindow;
                _loginWindow = null;
                login.Close();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            ((IDisposable)_ioc.GetInstance<IRecordService>()).Dispose();
            _ioc.GetInstance<SystemLogCleaner>().Dispose();
            MarkSession(false);
            base.OnExit(e);
        }

        /// <summary>session_info row 1 is the current session (the session log shows what came since its start).</summary>
        private static void MarkSession(bool start)
        {
            using (var db = new JalteVikEntities())
            {
                var session = db.session_info.Find(1L);
                if (start)
                    session.start_time = DateTime.Now;
                session.stop_time = start ? (DateTime?)null : DateTime.Now;
                db.SaveChanges();
            }
        }
    }

    /// <summary>
    /// ServiceLocator over SimpleIoc; the device tree is made anew for each asker.
    /// </summary>
    internal class Locator : ServiceLocatorImplBase
    {
        public static readonly Locator Instance = new Locator();

        protected override object DoGetInstance(Type serviceType, string key)
        {
            return serviceType == typeof(IDeviceTreeViewModel)
                ? SimpleIoc.Default.GetInstanceWithoutCaching(serviceType)
                : SimpleIoc.Default.GetInstance(serviceType, key);
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return SimpleIoc.Default.GetAllInstances(serviceType);
        }
    }
}
