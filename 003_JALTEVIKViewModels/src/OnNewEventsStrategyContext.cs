/*
 * New-events context that also passes on the strategy's TimeBeforeAction notifications, which
 * report how long remains before it acts.
 */
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.ViewModels
{
    public class OnNewEventsStrategyContext : BaseEventsStrategyContext
    {
        public event AlarmWindowTimeBeforeActionEventHandler TimeBeforeAction;

        public OnNewEventsStrategyContext(IOnNewEventsStrategy strategy)
            : base (strategy)
        {
            strategy.TimeBeforeAction += strategy_TimeBeforeAction;
        }

        private void strategy_TimeBeforeAction(object sender, AlarmWindowTimeBeforeActionEventArgs e)
        {
            // Unlike OnActionEvent, this event is raised with the context as sender rather than
            // the strategy.
            if (TimeBeforeAction != null) TimeBeforeAction(this, e);
        }
    }
}
