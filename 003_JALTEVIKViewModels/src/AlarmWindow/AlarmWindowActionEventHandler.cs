/*
 * Declares the handler delegate for alarm window action events and the four window states.
 */
namespace JALTEVIK.ViewModels.AlarmWindow
{
    public delegate void AlarmWindowActionEventHandler(object sender, AlarmWindowActionEventArgs e);

    public enum AlarmWindowState : int
    {
        Maximized,
        Minimized,
        Show,
        Close,
    }
}
