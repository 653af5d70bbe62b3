using System;
using System.Collections.Generic;
using System.Threading;

namespace JALTEVIK.Utils.Timers
{
    /// <summary>
    /// Runs an action on a pool thread after the interval (seconds), again and again when repeated;
    /// the next interval counts from the end of the previous run.
    /// </summary>
    public class TimerAction
    {
        private readonly TimeSpan _interval;
        private readonly Action _action;
        private readonly bool _isRepeat;
        private readonly Timer _timer;

        // A started action is kept here: its callers keep no reference, and an unreferenced Timer stops.
        private static readonly HashSet<TimerAction> Started = new HashSet<TimerAction>();

        public TimerAction(int interval, Action action, bool isRepeat)
        {
            _interval = TimeSpan.FromSeconds(interval);
            _action = action;
            _isRepeat = isRepeat;
            _timer = new Timer(Tick);
        }

        public void Start()
        {
            lock (Started)
                Started.Add(this);
            _timer.Change(_interval, Timeout.InfiniteTimeSpan);
        }

        private void Tick(object state)
        {
            try
            {
                _action();
            }
            finally
            {
                if (_isRepeat)
                    Start();
                else
                    lock (Started)
                        Started.Remove(this);
            }
        }
    }
}
