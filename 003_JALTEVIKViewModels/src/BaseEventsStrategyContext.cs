/*
 * Wraps one alarm-window strategy, passing Start, Stop and ReceiveEvent straight through and
 * re-raising its actions through OnActionEvent. Subclasses can override Start, ReceiveEvent and
 * the action handler, but not Stop.
 */
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.ViewModels
{
    public abstract class BaseEventsStrategyContext
    {
        public event AlarmWindowActionEventHandler OnActionEvent;
        protected IAlarmWindowStrategy _strategy;

        protected BaseEventsStrategyContext(IAlarmWindowStrategy strategy)
        {
            _strategy = strategy;
            _strategy.OnActionEvent += _strategy_OnAction;
        }

        public virtual void Start()
        {
            _strategy.Start();
        }

        public void Stop()
        {
            _strategy.Stop();
        }

        public virtual void ReceiveEvent()
        {
            _strategy.ReceiveEvent();
        }

        /// <summary>
        /// Keeps the strategy's sender rather than this context, so listeners see which strategy
        /// acted.
        /// </summary>
        public virtual void _strategy_OnAction(object sender, AlarmWindowActionEventArgs e)
        {
            if (OnActionEvent != null)
                OnActionEvent(sender, e);
        }
    }
}
