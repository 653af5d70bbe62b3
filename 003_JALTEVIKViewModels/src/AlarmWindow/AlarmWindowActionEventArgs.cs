/*
 * Describes the outcome of an alarm-window strategy action: an optional target window state and,
 * via the two-argument constructor, the name of a strategy to switch to.
 */
using System;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    public class AlarmWindowActionEventArgs: EventArgs
    {
        public AlarmWindowState? WindowState { get; private set; }
        public bool IsSetNextStrategy { get; private set; }
        public string SetToStrategy { get; private set; }

        public AlarmWindowActionEventArgs(AlarmWindowState? windowState)
        {
            WindowState = windowState;
        }

        /// <summary>
        /// Chains to the first constructor to set WindowState; only this form sets
        /// IsSetNextStrategy, so with the other one it stays false and SetToStrategy stays null.
        /// </summary>
        public AlarmWindowActionEventArgs(AlarmWindowState windowState, string setToStrategy) : this(windowState)
        {
            IsSetNextStrategy = true;
            SetToStrategy = setToStrategy;
        }
    }
}
