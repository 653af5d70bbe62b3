using System;
using System.ComponentModel;
using System.Windows;
using JALTEVIK.ViewModels;
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.Views
{
    /// <summary>
    /// The alarm window: made at the start, hidden; the alarm routing of its view model shows,
    /// minimizes and hides it (OnActionEvent). Closing by the user only hides it.
    /// </summary>
    public partial class AlarmWindow : Window
    {
        private readonly IAlarmWindowVm _viewModel;

        public AlarmWindow(IAlarmWindowVm viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = viewModel;
            Dialogs.AnswerConfirmations(viewModel.SurveillanceViewModel);
            viewModel.OnActionEvent += (sender, e) => Dispatcher.BeginInvoke(new Action(() => Apply(e.WindowState)));
        }

        private void Apply(AlarmWindowState? state)
        {
            switch (state)
            {
                case AlarmWindowState.Show:
                case AlarmWindowState.Maximized:
                    Show();
                    WindowState = state == AlarmWindowState.Maximized ? WindowState.Maximized : WindowState.Normal;
                    Activate();
                    break;
                case AlarmWindowState.Minimized:
                    WindowState = WindowState.Minimized;
                    // In the task bar while alarms are handled (a settings save alone leaves it hidden).
                    if (_viewModel.IsOpenHandle)
                        Show();
                    break;
                case AlarmWindowState.Close:
                    Hide();
                    break;
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // At the program's end (Shutdown) the cancel is ignored.
            e.Cancel = true;
            Hide();
            _viewModel.IsOpenHandle = false;
            base.OnClosing(e);
        }

        private void OnClear(object sender, RoutedEventArgs e)
        {
            _viewModel.ClearMessages();
        }
    }
}
