/*
 * Turns rule-service alarm events into the alarm window's state. Under a lock, each event first
 * goes to a processing strategy chosen by its runtime type; that strategy works with the shared
 * event list and the current surveillance view model. Then, on the UI thread, an active event adds
 * a message and starts or feeds the strategy controller, and an ending event marks its message
 * inactive. The controller's actions set IsShow, can rebuild the controller, and are passed on
 * through OnActionEvent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.AlarmRules;
using JALTEVIK.ViewModels.AlarmWindow.AlarmWindowStrategy.ProcessingEventStrategy;

namespace JALTEVIK.ViewModels.AlarmWindow
{
    /// <summary>
    /// Одно сообщение тревожного окна: время, источник и идёт ли тревога.
    /// </summary>
    public class AlarmMessageVm : ViewModelBase
    {
        /// <summary>
        /// A message starts active; an ending event from the same source turns it off.
        /// </summary>
        private bool _isActive = true;

        public AlarmMessageVm(DateTime time, string source)
        {
            Time = time;
            Source = source;
        }

        public DateTime Time { get; private set; }
        public string Source { get; private set; }

        public bool IsActive
        {
            get { return _isActive; }
            set
            {
                _isActive = value;
                RaisePropertyChanged("IsActive");
            }
        }
    }

    /// <summary>
    /// Тревожное окно: события правил идут в сообщения и (по реакциям правил) в ячейки его слежения;
    /// контроллер стратегий, собранный по настройкам окна, решает, когда окно показать, свернуть, закрыть.
    /// </summary>
    public class AlarmWindowVm : ViewModelBase, IAlarmWindowVm
    {
        private readonly IViewModelFactory _viewModelFactory;
        private readonly IRuleService _ruleService;
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly AlarmWindowSettingsVm _settings;
        private readonly ObservableCollection<AlarmMessageVm> _messages = new ObservableCollection<AlarmMessageVm>();
        /// <summary>
        /// One list shared by all three processing strategies; ResetSurveillanceVm builds new
        /// strategies around this same list.
        /// </summary>
        private readonly List<AlarmEvent> _alarmEvents = new List<AlarmEvent>();
        /// <summary>
        /// Guards _processingStrategies and the surveillance view model, which ResetSurveillanceVm
        /// replaces while event threads read them.
        /// </summary>
        private readonly object _lock = new object();
        private Dictionary<Type, IProcessingEventStrategy> _processingStrategies;
        private AlarmWindowStrategyController _controller;
        private ISurveillanceViewModel _surveillanceViewModel;
        private bool _isShow;
        /// <summary>
        /// Set by the first active event and cleared when the controller reports Close; while it is
        /// set, further active events go to ReceiveEvent instead of Start.
        /// </summary>
        private bool _isOpenHandle;
        private ObservableCollection<IAlarmRuleVm> _rulesVms;

        public AlarmWindowVm(IViewModelFactory viewModelFactory, IRuleService ruleService, IRepositoryManager repositoryManager,
            ISystemPerimeter systemPerimeter)
        {
            _viewModelFactory = viewModelFactory;
            _ruleService = ruleService;
            _systemPerimeter = systemPerimeter;
            _settings = new AlarmWindowSettingsVm(repositoryManager);
            // Saving the settings replaces the controller, so changed statuses and seconds take
            // effect on the next event.
            _settings.SaveEvent += (sender, e) => CreateController(_settings.StatusOnNewEvents);
            // The strategies and the controller exist before the AlarmEvent subscription below,
            // because the handler uses both on the first event.
            ResetSurveillanceVm();
            CreateController(_settings.StatusOnNewEvents);
            _ruleService.AlarmEvent += RuleService_AlarmEvent;
        }

        public IEnumerable<AlarmMessageVm> AlarmMessageCollection
        {
            get { return _messages; }
        }

        public IAlarmWindowSettings AlarmWindowSettings
        {
            get { return _settings; }
        }

        public ISurveillanceViewModel SurveillanceViewModel
        {
            get { return _surveillanceViewModel; }
            private set
            {
                _surveillanceViewModel = value;
                RaisePropertyChanged("SurveillanceViewModel");
            }
        }

        public string Title
        {
            get { return "Тревожное окно"; }
        }

        public bool IsShow
        {
            get { return _isShow; }
            private set
            {
                _isShow = value;
                RaisePropertyChanged("IsShow");
            }
        }

        public bool IsOpenHandle
        {
            get { return _isOpenHandle; }
            set
            {
                _isOpenHandle = value;
                RaisePropertyChanged("IsOpenHandle");
            }
        }

        /// <summary>The rules' rows, made when first asked for (nothing at the start needs them).</summary>
        public ObservableCollection<IAlarmRuleVm> RulesVms
        {
            get
            {
                // Unlike the rules screen, these rows are not sorted by Id: input rules come
                // first, then motion detection rules, then external rules.
                return _rulesVms ?? (_rulesVms = new ObservableCollection<IAlarmRuleVm>(_ruleService.AlarmInputRules.Cast<RecordeableRule>()
                    .Concat(_ruleService.MotionDetectionRules).Concat(_ruleService.AlarmExternalRules).Select(r => new AlarmRuleVm(r))));
            }
        }

        public event EventHandler NewMessage;
        public event AlarmWindowActionEventHandler OnActionEvent;

        public void ClearMessages()
        {
            _messages.Clear();
        }

        public void ResetSurveillanceVm()
        {
            lock (_lock)
            {
                SurveillanceViewModel = _viewModelFactory.GetSurveillanceViewModel();
                // Keys are the exact runtime types of the event args. The indexer lookup in
                // RuleService_AlarmEvent matches no subclasses, so an event of any other type
                // throws KeyNotFoundException there.
                _processingStrategies = new Dictionary<Type, IProcessingEventStrategy>
                {
                    { typeof(DeviceAlarmInputEventArgs), new ProcessingAlarmInputEventStrategy(_alarmEvents, SurveillanceViewModel, _ruleService) },
                    { typeof(ChannelAlarmEventArgs), new ProcessingMotionDetectEventStrategy(_alarmEvents, SurveillanceViewModel, _ruleService) },
                    { typeof(ExternalClientAlarmEventArgs), new ProcessingExternalClientEventStrategy(_alarmEvents, SurveillanceViewModel, _ruleService, _systemPerimeter) }
                };
            }
        }

        private void CreateController(AlarmWindowStatusOnNewEvents statusOnNewEvents)
        {
            // The old controller is stopped before the new one is built; only the new-events
            // status comes from the argument, and every delay and the finish status come from
            // _settings.
            if (_controller != null)
                _controller.Stop();
            _controller = new AlarmWindowStrategyController(
                new OnNewEventsStrategyContext(AlarmWindowStrategies.OnNewEvents(statusOnNewEvents, _settings.SecondOnNewEvents)),
                new FinishEventsStrategyContext(AlarmWindowStrategies.FinishEvents(_settings.StatusFinishEvents, _settings.SecondFinishEvents)));
            // Both kinds of action go to one handler.
            _controller.OnActionEventOnNewEvents += Controller_OnAction;
            _controller.OnActionEventFinishEvents += Controller_OnAction;
        }

        // События приходят на потоках устройств: стратегии обработки ждут UI-поток и здесь не на нём.
        private void RuleService_AlarmEvent(object sender, AlarmEventArgs e)
        {
            lock (_lock)
            {
                _processingStrategies[e.GetType()].ProcessAlarmEvent(e);
            }
            // The source name is computed before switching threads; a later ending event uses the
            // same name to find its message.
            var source = ToSource(e);
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (e.IsActive)
                {
                    _messages.Add(new AlarmMessageVm(e.DateTime, source));
                    // The first active event starts the controller; while the window is already
                    // handled, each further one is reported with ReceiveEvent(true).
                    if (!IsOpenHandle)
                    {
                        IsOpenHandle = true;
                        _controller.Start();
                    }
                    else
                        _controller.ReceiveEvent(true);
                    if (NewMessage != null)
                        NewMessage(this, EventArgs.Empty);
                    return;
                }
                // Only the newest active message of the same source is turned off, so two active
                // messages from one input and one ending event leave the older one active.
                var message = _messages.LastOrDefault(m => m.IsActive && m.Source == source);
                if (message != null)
                    message.IsActive = false;
                // The controller learns of the finish only once no message at all is active, even
                // when this event matched none.
                if (!_messages.Any(m => m.IsActive))
                    _controller.ReceiveEvent(false);
            });
        }

        private void Controller_OnAction(object sender, AlarmWindowActionEventArgs e)
        {
            // SetToStrategy is parsed by name into a new-events status; a name that is not a
            // member makes Enum.Parse throw.
            if (e.IsSetNextStrategy)
                CreateController((AlarmWindowStatusOnNewEvents)Enum.Parse(typeof(AlarmWindowStatusOnNewEvents), e.SetToStrategy));
            // Close rebuilds the controller from the saved settings, replacing any strategy set
            // just above, and clears IsOpenHandle so the next active event calls Start again.
            if (e.WindowState == AlarmWindowState.Close)
            {
                CreateController(_settings.StatusOnNewEvents);
                IsOpenHandle = false;
            }
            // A null WindowState leaves IsShow unchanged; any state other than Show or Maximized,
            // Close included, sets it to false.
            if (e.WindowState != null)
                IsShow = e.WindowState == AlarmWindowState.Show || e.WindowState == AlarmWindowState.Maximized;
            if (OnActionEvent != null)
                OnActionEvent(this, e);
        }

        private static string ToSource(AlarmEventArgs e)
        {
            var input = e as DeviceAlarmInputEventArgs;
            var motion = e as ChannelAlarmEventArgs;
            var external = e as ExternalClientAlarmEventArgs;
            if (input != null)
                return AlarmInputRule.ToName(input.Device, input.AlarmInputNumber);
            if (motion != null)
                return MotionDetectionRule.ToName(motion.Channel);
            // Any event that is neither an input nor a motion event is read as an external client
            // event.
            return external.Source;
        }
    }
}
