/*
 * Wires the main view model to the window. The constructor makes it the DataContext, fills
 * SessionLog, hooks the dialog helper to the surveillance view model and places the window from
 * saved properties. It then turns view-model events into window actions: new windows, activation,
 * close, minimize, maximize and drag. Surveillance windows are created only once the window has
 * loaded. On closing, the view model's OnWindowClosing runs first, because handlers run in the
 * order they were added; only if it leaves the close uncancelled are the bounds saved and the view
 * model closed.
 */
using System.ComponentModel;
using System.Windows;
using CommonServiceLocator;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.Security.Interface;
using JALTEVIK.ViewModels.SystemLog;

namespace JALTEVIK.Views
{
    /// <summary>
    /// The main window: VisibleViewModel (live view or settings), the clock, the user, the menu
    /// and the windows the view model asks for; it restores and saves the windows' state.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly IMainWindowViewModel _viewModel;

        public MainWindow(IMainWindowViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            SessionLog.Content = ServiceLocator.Current.GetInstance<ISessionLogViewModel>();
            Dialogs.AnswerConfirmations(viewModel.SurveillanceViewModel);
            Dialogs.Place(this, viewModel.GetMainWindowProperties());

            // Each request opens a separate window with no owner, built from the event's view
            // model and saved properties.
            viewModel.OpenSurveillanceWindowRequest += (sender, e) => new SurveillanceWindow(e.SurveillanceViewModel, e.Properties).Show();
            viewModel.OpenArchivePlayerWindowRequest += (sender, e) => OpenArchivePlayer();
            // An alarm brings the program forward.
            ServiceLocator.Current.GetInstance<IAlarmWindowVm>().NewMessage += (sender, e) => viewModel.ActivateWindowOnEvent();
            // Activate does not restore a minimized window, so the state is set back to Normal
            // first.
            viewModel.ActivateOnEvent += (sender, e) =>
            {
                if (WindowState == WindowState.Minimized)
                    WindowState = WindowState.Normal;
                Activate();
            };
            // The window-button requests are handled only when the view model also implements
            // IWindowDataContextViewModel; otherwise nothing here listens to them.
            var requests = viewModel as IWindowDataContextViewModel;
            if (requests != null)
            {
                requests.CloseRequest += (sender, e) => Close();
                requests.MinimizeRequest += (sender, e) => WindowState = WindowState.Minimized;
                requests.MaximizeRequest += (sender, e) => WindowState = WindowState.Maximized;
                requests.NormalStateRequest += (sender, e) => WindowState = WindowState.Normal;
                // DragMove only works while the left mouse button is held down, so this request
                // has to come from a press.
                requests.MoveRequest += (sender, e) => DragMove();
            }
            // InitSurvWindows waits for Loaded, so the extra windows open after the main window is
            // on screen.
            Loaded += (sender, e) => viewModel.InitSurvWindows();
            Closing += viewModel.OnWindowClosing;
            Closing += OnClosing;
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            if (e.Cancel)
                return;
            // RestoreBounds gives the normal-state rectangle even when the window is maximized or
            // minimized, so the saved size is the restored one; the state is stored separately.
            _viewModel.SaveOpenedWindowsProperties(RestoreBounds.Left, RestoreBounds.Top, RestoreBounds.Width, RestoreBounds.Height, WindowState);
            _viewModel.Close();
        }

        private void OnOpenSystemLog(object sender, RoutedEventArgs e)
        {
            // The log window is owned by this window, so it stays above it and closes with it.
            // Each click opens another log window.
            new Window
            {
                Title = "Журнал событий", Width = 1100, Height = 700, Owner = this,
                Content = ServiceLocator.Current.GetInstance<ISystemLogVm>()
            }.Show();
        }

        private void OnLogout(object sender, RoutedEventArgs e)
        {
            // The logout command is run with a null parameter.
            ServiceLocator.Current.GetInstance<IAccountViewModel>().LogoutCommand.Execute(null);
        }

        private void OpenArchivePlayer()
        {
            new ArchivePlayerWindow().Show();
        }
    }
}
