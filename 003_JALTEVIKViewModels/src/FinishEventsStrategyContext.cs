/*
 * Context type that accepts only finish-events strategies; all behaviour comes from the base
 * class.
 */
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.ViewModels
{
    public class FinishEventsStrategyContext : BaseEventsStrategyContext
    {
        public FinishEventsStrategyContext(IFinishEventsStrategy strategy)
            : base(strategy)
        {
        }
    }
}
