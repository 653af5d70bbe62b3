/*
 * Couples the new-events and finish-events strategy contexts and re-raises their actions through
 * two separate events, keeping the original sender. Start runs only the new-events strategy; the
 * finish-events strategy is started only when ReceiveEvent gets an inactive signal. An active
 * signal stops the finish-events strategy and passes the event on to the new-events strategy. Stop
 * halts both strategies.
 */
using JALTEVIK.ViewModels.AlarmWindow;

namespace JALTEVIK.ViewModels
{
    public class AlarmWindowStrategyController
    {
        public event AlarmWindowActionEventHandler OnActionEventOnNewEvents, OnActionEventFinishEvents;

        private OnNewEventsStrategyContext _strategyOnNewEvents;
        private FinishEventsStrategyContext _strategyFinishEvents;

        public AlarmWindowStrategyController(OnNewEventsStrategyContext strategyOnNewEvents, FinishEventsStrategyContext strategyFinishEvents)
        {
            _strategyOnNewEvents = strategyOnNewEvents;
            // Subscribed here so actions from the context go out through OnActionEventOnNewEvents.
            _strategyOnNewEvents.OnActionEvent += _strategy_OnActionEventOnNewEvents;

            _strategyFinishEvents = strategyFinishEvents;
            _strategyFinishEvents.OnActionEvent += _strategy_OnActionEventFinishEvents;
        }

        public void Start()
        {
            _strategyOnNewEvents.Start();
        }

        public void ReceiveEvent(bool isActive)
        {
            // An active event cancels any finish countdown before the new-events strategy reacts;
            // an inactive one starts the finish strategy and leaves the new-events strategy alone.
            if (isActive)
            {
                _strategyFinishEvents.Stop();
                _strategyOnNewEvents.ReceiveEvent();
            }
            else
                _strategyFinishEvents.Start();
        }

        public void Stop()
        {
            _strategyOnNewEvents.Stop();
            _strategyFinishEvents.Stop();
        }

        private void _strategy_OnActionEventOnNewEvents(object sender, AlarmWindowActionEventArgs e)
        { 
            if(OnActionEventOnNewEvents != null)
                OnActionEventOnNewEvents(sender, e);
        }

        private void _strategy_OnActionEventFinishEvents(object sender, AlarmWindowActionEventArgs e)
        {
            if (OnActionEventFinishEvents != null)
                OnActionEventFinishEvents(sender, e);
        }
    }
}
