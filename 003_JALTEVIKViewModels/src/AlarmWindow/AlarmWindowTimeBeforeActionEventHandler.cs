/*
 * Declares the handler delegate type for alarm window time-before-action events.
 */
namespace JALTEVIK.ViewModels.AlarmWindow
{
    public delegate void AlarmWindowTimeBeforeActionEventHandler(object sender, AlarmWindowTimeBeforeActionEventArgs e);
}
