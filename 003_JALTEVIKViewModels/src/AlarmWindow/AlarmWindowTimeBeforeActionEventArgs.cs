/*
 * Carries the time span remaining before a strategy acts.
 */
using System;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    public class AlarmWindowTimeBeforeActionEventArgs : EventArgs
    {
        public TimeSpan Time { get; private set; }

        public AlarmWindowTimeBeforeActionEventArgs(TimeSpan time)
        {
            Time = time;
        }
    }
}
