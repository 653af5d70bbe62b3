/*
 * Window hosting contract: events asking the view to close, minimize, maximize, restore or move
 * the window, plus a settable window number.
 */
using JALTEVIK.ViewModels.Surveillance;
using System;

namespace JALTEVIK.ViewModels
{
    public interface IWindowDataContextViewModel
    {
        event EventHandler CloseRequest;
        event EventHandler MinimizeRequest;
        event EventHandler MaximizeRequest;
        event EventHandler NormalStateRequest;
        event EventHandler MoveRequest;
        int WindowNumber { get; set; }
    }
}
