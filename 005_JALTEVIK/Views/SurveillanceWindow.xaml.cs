using System;
using System.Windows;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;
using JALTEVIK.ViewModels;

namespace JALTEVIK.Views
{
    /// <summary>
    /// An extra live-view window (OpenSurveillanceWindowRequest): placed where it was saved, it
    /// writes its position back to its view model; closing it closes its cells and reports it.
    /// </summary>
    public partial class SurveillanceWindow : Window
    {
        public SurveillanceWindow(ISurveillanceViewModel surveillance, IWindowProperties properties)
        {
            InitializeComponent();
            DataContext = surveillance;
            Dialogs.AnswerConfirmations(surveillance);
            Dialogs.Place(this, properties);
            LocationChanged += (sender, e) => WriteBack(surveillance);
            SizeChanged += (sender, e) => WriteBack(surveillance);
            StateChanged += (sender, e) => WriteBack(surveillance);
            Closed += (sender, e) =>
            {
                // The closed window's cells stop playing and recording.
                surveillance.CloseAllCellsCommand.Execute(null);
                surveillance.RaiseSurvViewModelCloseEvent();
            };
        }

        private void WriteBack(ISurveillanceViewModel surveillance)
        {
            surveillance.WindowLeft = RestoreBounds.Left;
            surveillance.WindowTop = RestoreBounds.Top;
            surveillance.WindowWidth = RestoreBounds.Width;
            surveillance.WindowHeigth = RestoreBounds.Height;
            surveillance.WindowState = WindowState;
        }
    }
}
