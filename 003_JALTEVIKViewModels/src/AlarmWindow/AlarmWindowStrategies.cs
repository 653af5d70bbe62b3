/*
 * Turns the alarm window's two settings into strategies, one for new events and one for finished
 * events; second reaches only the strategies built with a delay.
 */
using JALTEVIK.BusinessLogic;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    /// <summary>
    /// Стратегии тревожного окна по его настройкам.
    /// </summary>
    public static class AlarmWindowStrategies
    {
        public static IOnNewEventsStrategy OnNewEvents(AlarmWindowStatusOnNewEvents status, long second)
        {
            if (status == AlarmWindowStatusOnNewEvents.ShowNewEvent)
                return new OnNewEventsShowStrategy();
            if (status == AlarmWindowStatusOnNewEvents.MessageFromAllOperator)
                return new OnNewEventsNotShowByTimeStrategy(second);
            // Any other status means not showing, and second is ignored.
            return new OnNewEventsNotShowSrategy();
        }

        public static IFinishEventsStrategy FinishEvents(AlarmWindowStatusFinishEvents status, long second)
        {
            if (status == AlarmWindowStatusFinishEvents.Minimize)
                return new FinishEventsMinimizedStrategy(second);
            if (status == AlarmWindowStatusFinishEvents.Close)
                return new FinishEventsClosedStrategy(second);
            // Any other status keeps the window shown; second is ignored.
            return new FinishEventsShowStrategy();
        }
    }
}
