using System;
using System.Windows;
using JALTEVIK.BusinessLogic.SystemMaintenance;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.ViewModels;

namespace JALTEVIK.Views
{
    /// <summary>
    /// An extra live-view window (OpenSurveillanceWindowRequest): placed where it was saved, it
    /// writes its position back to its view model and reports its closing.
    /// </summary>
    public partial class SurveillanceWindow : Window
    {
        public SurveillanceWindow(ISurveillanceViewModel surveillance, IWindowProperties properties)
        {
            InitializeComponent();
            DataContext = surveillance;
            Hook(surveillance);
            var saved = properties as WindowProperties;
            if (saved != null)
            {
                WindowStartupLocation = WindowStartupLocation.Manual;
                Left = saved.Left;
                Top = saved.Top;
                Width = saved.Width;
                Height = saved.Height;
                WindowState = saved.WindowState;
            }
            LocationChanged += (sender, e) => WriteBack(surveillance);
            SizeChanged += (sender, e) => WriteBack(surveillance);
            StateChanged += (sender, e) => WriteBack(surveillance);
            Closed += (sender, e) => surveillance.RaiseSurvViewModelCloseEvent();
        }

        private void WriteBack(ISurveillanceViewModel surveillance)
        {
            surveillance.WindowLeft = RestoreBounds.Left;
            surveillance.WindowTop = RestoreBounds.Top;
            surveillance.WindowWidth = RestoreBounds.Width;
            surveillance.WindowHeigth = RestoreBounds.Height;
            surveillance.WindowState = WindowState;
        }

        /// <summary>The live view's requests: confirmation of a layout's removal.</summary>
        public static void Hook(ISurveillanceViewModel surveillance)
        {
            surveillance.ConfirmationRequest += (sender, e) =>
                e.AcceptAction = MessageBox.Show(e.Message, e.Caption, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }
    }
}
