using System;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.SystemMaintenance.Interfaces;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// Asks the view to open a live-view window for the view model; Properties null = a new window
    /// with no saved position.
    /// </summary>
    public class OpenSurveillanceWindowEventArgs : EventArgs
    {
        public OpenSurveillanceWindowEventArgs(ISurveillanceViewModel surveillanceViewModel, IWindowProperties properties)
        {
            SurveillanceViewModel = surveillanceViewModel;
            Properties = properties;
        }

        public ISurveillanceViewModel SurveillanceViewModel { get; private set; }
        public IWindowProperties Properties { get; private set; }
    }

    /// <summary>
    /// Asks the view to confirm an action; the view sets AcceptAction to the answer.
    /// </summary>
    public class ConformationRequestEventArgs : EventArgs
    {
        public ConformationRequestEventArgs(string message, string caption, string acceptText, string cancelText, string details)
        {
            Message = message;
            Caption = caption;
            AcceptText = acceptText;
            CancelText = cancelText;
            Details = details;
        }

        public string Message { get; private set; }
        public string Caption { get; private set; }
        public string AcceptText { get; private set; }
        public string CancelText { get; private set; }
        public string Details { get; private set; }
        public bool? AcceptAction { get; set; }
    }

    /// <summary>
    /// Asks the view for the name of a layout.
    /// </summary>
    public class NameRequestEventArgs : EventArgs
    {
    }

    public class SurveillanceGridEventArgs : EventArgs
    {
        public SurveillanceGridEventArgs(ISurveillanceGrid grid)
        {
            Grid = grid;
        }

        public ISurveillanceGrid Grid { get; private set; }
    }
}
