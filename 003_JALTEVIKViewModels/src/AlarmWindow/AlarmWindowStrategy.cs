/*
 * These strategies decide what the alarm window does when new events arrive or when events finish,
 * and report it by raising OnActionEvent with an AlarmWindowActionEventArgs naming a window state
 * such as Show, Minimized or Close. A caller subscribes to OnActionEvent, then calls Start,
 * ReceiveEvent for each incoming event, and Stop. The timed strategies hand one of their own
 * action methods and a second count to a TimerDelayedAction, which Start and Stop control. When
 * nothing has subscribed, every raise is skipped, so subscribe before Start or the first state is
 * lost.
 */
using System;
using System.CodeDom;
using System.Diagnostics;
using JALTEVIK.BusinessLogic;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    /// <summary>
    /// Minimizes the window on Start, then leaves ShowAction to the timer; ReceiveEvent is empty,
    /// so incoming events neither restart nor cancel the pending show.
    /// </summary>
    public class OnNewEventsNotShowByTimeStrategy : IOnNewEventsStrategy
    {
        private readonly TimerDelayedAction _timerDelayedAction;
        
        public OnNewEventsNotShowByTimeStrategy(long second)
        {
            _timerDelayedAction = new TimerDelayedAction(ShowAction, second);
            // Forwards the timer's countdown notifications so listeners of this strategy see them
            // without holding the timer.
            _timerDelayedAction.TimeBeforeAction += _timerDelayedAction_TimeBeforeAction;
        }

        public event AlarmWindowTimeBeforeActionEventHandler TimeBeforeAction;

        private void _timerDelayedAction_TimeBeforeAction(object sender, AlarmWindowTimeBeforeActionEventArgs e)
        {
            // Re-raised with this strategy as sender rather than the timer; skipped when nobody
            // listens.
            if (TimeBeforeAction != null) TimeBeforeAction(this, e);
        }

        public void ShowAction()
        {
            // With no subscriber the method returns before tracing, so nothing is logged either.
            if (_onActionEvent == null) return;

            Trace.TraceInformation("Событие стратегии. Время: {0}, OnActionEvent", DateTime.Now);
            // The status text is the enum member's name, "ShowNewEvent", produced by ToString.
            _onActionEvent(this, new AlarmWindowActionEventArgs(AlarmWindowState.Show, AlarmWindowStatusOnNewEvents.ShowNewEvent.ToString()));
        }

        public void Start()
        {
            // Minimized is raised before the timer starts, so the window is already minimized
            // during the wait.
            if (_onActionEvent != null)
                _onActionEvent(this, new AlarmWindowActionEventArgs(AlarmWindowState.Minimized));
            _timerDelayedAction.Start();
        }

        public void Stop()
        {
            _timerDelayedAction.Stop();
        }

        /// <summary>
        /// Intentionally empty: arrival of events has no effect on the scheduled show.
        /// </summary>
        public void ReceiveEvent()
        {
        }

        private AlarmWindowActionEventHandler _onActionEvent;
        public event AlarmWindowActionEventHandler OnActionEvent
        {
            add { _onActionEvent += value; }
            remove { _onActionEvent -= value; }
        }
    }

    /// <summary>
    /// Keeps the window minimized: Start, Stop and ReceiveEvent each raise Minimized, so any call
    /// re-asserts it.
    /// </summary>
    public class OnNewEventsNotShowSrategy : IOnNewEventsStrategy
    {
        private AlarmWindowActionEventHandler _onActionEvent;
        
        public void Start()
        {
            MinimizedAction();
        }
        
        public void Stop()
        {
            MinimizedAction();
        }


        public void ReceiveEvent()
        {
            MinimizedAction();
        }

        public event AlarmWindowActionEventHandler OnActionEvent
        {
            add { _onActionEvent += value; }
            remove { _onActionEvent -= value; }
        }

        private void MinimizedAction()
        {
            if (_onActionEvent != null)
                _onActionEvent(this, new AlarmWindowActionEventArgs(AlarmWindowState.Minimized));
        }

        /// <summary>
        /// Declared for the interface; this class never raises it.
        /// </summary>
        public event AlarmWindowTimeBeforeActionEventHandler TimeBeforeAction;
    }

    /// <summary>
    /// Start raises OnActionEvent once with arguments built from null instead of a window state;
    /// Stop and ReceiveEvent do nothing.
    /// </summary>
    public class FinishEventsShowStrategy : IFinishEventsStrategy
    {
        private AlarmWindowActionEventHandler _onActionEvent;

        public void Start()
        {
            if (_onActionEvent != null)
                _onActionEvent(this, new AlarmWindowActionEventArgs(null));
        }

        public void Stop()
        {}

        public void ReceiveEvent()
        {}

        public event AlarmWindowActionEventHandler OnActionEvent
        {
            add { _onActionEvent += value; }
            remove { _onActionEvent -= value; }
        }
    }

    /// <summary>
    /// Start arms the timer, which is built around ClosedAction and raises Close; Stop or a
    /// received event stops the timer.
    /// </summary>
    public class FinishEventsClosedStrategy : IFinishEventsStrategy
    {
        private readonly TimerDelayedAction _timerDelayedAction;

        private AlarmWindowActionEventHandler _onActionEvent;

        public FinishEventsClosedStrategy(long second)
        {
            _timerDelayedAction = new TimerDelayedAction(ClosedAction, second);
        }

        public void ClosedAction()
        {
            if (_onActionEvent != null)
                _onActionEvent(this, new AlarmWindowActionEventArgs(AlarmWindowState.Close));
        }

        public void Start()
        {
            _timerDelayedAction.Start();
        }
        
        public void Stop()
        {
            _timerDelayedAction.Stop();
        }

        public void ReceiveEvent()
        {
            // A new event stops the pending close; nothing here restarts it, so only another Start
            // arms it again.
            _timerDelayedAction.Stop();
        }

        public event AlarmWindowActionEventHandler OnActionEvent
        {
            add { _onActionEvent += value; }
            remove { _onActionEvent -= value; }
        }
    }

    /// <summary>
    /// Same timing as the closing strategy, but the timer's action raises Minimized.
    /// </summary>
    public class FinishEventsMinimizedStrategy : IFinishEventsStrategy
    {
        private readonly TimerDelayedAction _timerDelayedAction;

        private AlarmWindowActionEventHandler _onActionEvent;
        
        public FinishEventsMinimizedStrategy(long second)
        {
            _timerDelayedAction = new TimerDelayedAction(MinimizedAction, second);
        }

        public void MinimizedAction()
        {
            if (_onActionEvent != null)
                _onActionEvent(this, new AlarmWindowActionEventArgs(AlarmWindowState.Minimized));
        }

        public void Start()
        {
            _timerDelayedAction.Start();
        }

        public void Stop()
        {
            _timerDelayedAction.Stop();
        }

        public void ReceiveEvent()
        {
            // A received event stops the timer before it can minimize the window.
            _timerDelayedAction.Stop();
        }

        public event AlarmWindowActionEventHandler OnActionEvent
        {
            add { _onActionEvent += value; }
            remove { _onActionEvent -= value; }
        }
    }

    /// <summary>
    /// Raises Show on Start and again on every received event; Stop is empty, so the window is not
    /// hidden.
    /// </summary>
    public class OnNewEventsShowStrategy : IOnNewEventsStrategy
    {
        private AlarmWindowActionEventHandler _onActionEvent;
        
        public void Start()
        {
            if (_onActionEvent != null)
                _onActionEvent(this, new AlarmWindowActionEventArgs(AlarmWindowState.Show));
        }

        public void Stop()
        {}

        public void ReceiveEvent()
        {
            if (_onActionEvent != null)
                _onActionEvent(this, new AlarmWindowActionEventArgs(AlarmWindowState.Show));
        }

        public event AlarmWindowActionEventHandler OnActionEvent
        {
            add { _onActionEvent += value; }
            remove { _onActionEvent -= value; }
        }

        /// <summary>
        /// Declared for the interface; this class never raises it.
        /// </summary>
        public event AlarmWindowTimeBeforeActionEventHandler TimeBeforeAction;
    }
}
