/*
 * Wraps a RecordeableRule for editing. The constructor copies the rule's status, schedule,
 * event-registration flag, name and, for alarm input rules, the input number into observable
 * properties. It also subscribes to the rule's AlarmEvent to track whether the rule is running.
 * Edits stay on the wrapper until Update writes them back, after it has logged any enable or
 * disable transition to the system log. IsAlarmRuleChanged compares the wrapper with the rule. One
 * Validate overload reports the first invalid field in a message box unless autoSave is set; the
 * other checks that the name is unique.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using CommonServiceLocator;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.SystemLog;

namespace JALTEVIK.ViewModels.AlarmRules
{
    #region public class AlarmRuleVm : ViewModelBase, IAlarmRuleVm

    public class AlarmRuleVm : ViewModelBase, IAlarmRuleVm
    {
        #region Fields

        /// <summary>
        /// A new Guid is made for each wrapper and is not taken from the rule, so two wrappers of
        /// the same rule have different Guids.
        /// </summary>
        private readonly Guid _guid = Guid.NewGuid();
        private string _name;
        private ISchedule _schedule;
        private RuleStatus _status;
        private bool _alarmRuleIsActive;
        private DateTime _lastStartTime;
        private int _alarmNumber;

        #region для контроля изменений

        private bool _isEnabledSelected = true;

        #endregion

        #endregion

        #region Constructors

        public AlarmRuleVm() : this(null)
        {}

        /// <summary>
        /// The defaults are set before the null check, so a wrapper without a rule stays Disabled
        /// and registers events. Rule stays null and there is no AlarmEvent subscription. Setting
        /// Status to Disabled also clears AlarmRuleIsActive.
        /// </summary>
        public AlarmRuleVm(RecordeableRule rule)
        {
            Status = RuleStatus.Disabled;
            IsRegisterEvent = true;
 
            if (rule == null) return;
            Rule = rule;
            // Only alarm input rules carry an input number; for other rule types AlarmNumber stays
            // 0.
            if (rule is AlarmInputRule)
                AlarmNumber = (rule as AlarmInputRule).AlarmInputNumber;
            Schedule = rule.Schedule;
            Status = rule.Status;
            IsRegisterEvent = rule.IsRegisterEvent;
            Name = rule.Name;

            // The handler keeps AlarmRuleIsActive and LastStartTime in step with the running rule.
            Rule.AlarmEvent += Rule_AlarmEvent;
        }

        #endregion

        #region Public properties

        public Guid Guid
        {
            get { return _guid; }
        }
        public RecordeableRule Rule { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public bool IsDevice
        {
            // This is false while Rule is null, because the is test fails on null.
            get { return Rule is AlarmInputRule; }
        }

        public ISchedule Schedule
        {
            get { return _schedule; }
            set
            {
                _schedule = value;
                RaisePropertyChanged("Schedule");
            }
        }

        public RuleStatus Status
        {
            get { return _status; }
            set
            {
                _status = value;

                RaisePropertyChanged("Status");

                // Disabling always turns the run-state flag off. Enabling never turns it on; only
                // Rule_AlarmEvent can do that.
                if (_status.Equals(RuleStatus.Disabled))
                    AlarmRuleIsActive = false;
            }
        }

        public bool IsRegisterEvent { get; set; }

        public bool IsEnabledSelected
        {
            get { return _isEnabledSelected; }
            set
            {
                _isEnabledSelected = value;
                RaisePropertyChanged("IsEnabledSelected");
            }
        }

        #endregion

        #region Public methods

        #region IChanged

        /// <summary>
        /// Reading this needs Rule to be set. With conditional status, the schedules are compared.
        /// For example, a rule schedule with Id 5 against a wrapper schedule with Id 5 is
        /// unchanged, but Id 7, a null schedule, or a schedule with Id 0 counts as changed. A rule
        /// with no schedule counts as changed once the wrapper has one.
        /// </summary>
        public bool IsAlarmRuleChanged
        {
            get
            {
                if (Status.Equals(RuleStatus.Сonditionally))
                {
                    // A rule that had a schedule and now has none has changed too.
                    if (Rule.Schedule != null)
                        return Schedule == null || Rule.Schedule.Id != Schedule.Id || Schedule.Id == 0;
                    return Schedule != null;
                }
                
                // For any other status, only the status is compared, since Update clears the
                // schedule for non-conditional rules anyway.
                return !Status.Equals(Rule.Status);
            }
        }

        public bool ValidationFailed { get; set; }

        public bool EventCollectionChanged { get; set; }

        #endregion

        #region Run-state

        public bool AlarmRuleIsActive
        {
            get { return _alarmRuleIsActive; }
            set
            {
                _alarmRuleIsActive = value;
                // Both notifications are raised because AlarmRuleIsActiveText is derived from the
                // same field.
                RaisePropertyChanged("AlarmRuleIsActive");
                RaisePropertyChanged("AlarmRuleIsActiveText");
            }
        }

        public string AlarmRuleIsActiveText
        {
            get { return (_alarmRuleIsActive) ? Resources.AlarmRuleActiveText : Resources.AlarmRulePassiveText; }
        }

        public DateTime LastStartTime
        {
            get { return _lastStartTime; }
            private set
            {
                _lastStartTime = value;
                RaisePropertyChanged("LastStartTime");
            }
        }

        public int AlarmNumber
        {
            get { return _alarmNumber; }
            set
            {
                _alarmNumber = value;
                RaisePropertyChanged("AlarmNumber");
            }
        }

        /// <summary>
        /// The system log is resolved from the service locator when each instance is constructed,
        /// so the locator must be configured before any AlarmRuleVm is created.
        /// </summary>
        private readonly ISystemLog _systemLog = ServiceLocator.Current.GetInstance<ISystemLog>();

        #endregion

        #endregion

        #region Public methods

        #region Validate

        /// <summary>
        /// Валидация
        /// </summary>
        /// <param name="autoSave"></param>
        public bool Validate(bool autoSave = false)
        {
            // The checks run in order and stop at the first failure. With autoSave true no message
            // box is shown, but the method still returns false.
            if (String.IsNullOrWhiteSpace(Name))
            {
                Message("Необходимо указать наименование правила!", autoSave);
                return false;
            }
            if (Rule == null)
            {
                Message("Не выбран источник или тип события!", autoSave);
                return false;
            }
            var rule = Rule as AlarmInputRule;
            if (rule != null)
            {
                if (rule.Device == null)
                {
                    Message("Не выбран источник!", autoSave);
                    return false;
                }
                // An input number of 0 or -1 is treated as no event type chosen.
                if (rule.AlarmInputNumber == 0 || rule.AlarmInputNumber == -1)
                {
                    Message("Не выбран тип события!", autoSave);
                    return false;
                }
            }
            var motionDetectionRule = Rule as MotionDetectionRule;
            if (motionDetectionRule != null && motionDetectionRule.Channel == null)
                {
                    Message("Не выбран источник!", autoSave);
                    return false;
            }
            // This reads the flag on the underlying rule, not the wrapper's IsRegisterEvent, so an
            // unsaved change on the wrapper has no effect here until Update copies it.
            if (Rule.IsRegisterEvent == false)
            {
                if (Rule.ReactionWithRecord == null
                    || Rule.ReactionWithRecord.ChannelRecordSettings == null
                    || Rule.ReactionWithRecord.ChannelRecordSettings.Count() == 0)
                {
                    Message("Не созданы реакции на события!", autoSave);
                    return false;
                }
            }
            // A channel record setting whose channel is null or a FakeChannel counts as a missing
            // reaction, whatever the registration flag is.
            if (Rule.ReactionWithRecord.ChannelRecordSettings.Any(
                crs => crs.Channel == null
                    || crs.Channel is Entities.DeviceOriented.Fakes.FakeChannel))
            {
                Message("Не созданы реакции на события!", autoSave);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Checks that the name is unique, ignoring case. For a new wrapper with no rule, any entry
        /// with the same name fails. For an existing rule, entries with the same rule Id are
        /// skipped, so the rule's own entry does not clash; "Door" against another rule's "door"
        /// returns false.
        /// </summary>
        public bool Validate(ObservableCollection<IAlarmRuleVm> rules)
        {
            return 
                (Rule == null && 
                rules.FirstOrDefault(r => r.Name.Equals(Name, StringComparison.OrdinalIgnoreCase)) == null) 
                ||
                (Rule != null && 
                rules.FirstOrDefault(r => r.Rule.Id != Rule.Id && r.Name.Equals(Name, StringComparison.OrdinalIgnoreCase)) == null);
        }
        #endregion

        public void Update()
        {
            var alarmInputRule = Rule as AlarmInputRule;
            // The input number is written back first; the as cast yields null when Rule is null or
            // is not an alarm input rule.
            if (alarmInputRule != null)
                alarmInputRule.AlarmInputNumber = AlarmNumber;

            if (Rule != null)
            {
                // Logging must happen before Rule.Status is overwritten, because
                // AddSystemLogRecords compares the old Rule.Status with the new Status and would
                // find them equal afterwards.
                AddSystemLogRecords();
                Rule.Status = Status;
                // The schedule is kept only for conditional rules; any other status clears it on
                // the rule.
                Rule.Schedule = (Rule.Status.Equals(RuleStatus.Сonditionally)) ? Schedule : null;
                Rule.IsRegisterEvent = IsRegisterEvent;
            }
        }

        /// <summary>
        /// Обработка события изменения состояния тревожного правила
        /// </summary>
        void Rule_AlarmEvent(object sender, AlarmEventArgs e)
        {
            AlarmRuleIsActive = e.IsActive;
            // LastStartTime changes only on activation, so after deactivation it still shows the
            // latest start.
            if (e.IsActive)
                LastStartTime = e.DateTime;
        }

        #region ViewModel commands

        /// <summary>
        /// Команда при получении фокуса TextEdit для расписания
        /// </summary>
        public DelegateCommand GotFocusScheduleCommand
        {
            get
            {
                return _gotFocusScheduleCommand ??
                       (
                           _gotFocusScheduleCommand =
                           new DelegateCommand(GotFocusSchedule, true)
                       );
            }
        }

        /// <summary>
        /// Обработчик команды при получении фокуса TextEdit для расписания
        /// </summary>
        internal void GotFocusSchedule()
        {}

        #region Fields

        private DelegateCommand _gotFocusScheduleCommand;

        #endregion

        #endregion

        #endregion

        #region Private methods

        private void AddSystemLogRecords()
        {
            // Nothing is logged when the status is unchanged. A change between two non-disabled
            // statuses also logs nothing, since neither helper matches it.
            if (Rule.Status.Equals(Status)) return;
            var currentUserName = AccountHelper.CurrentUserIdentityName;
            // For motion detection rules the log entry names the channel and its coupled device.
            // For alarm input rules it names the device and passes the input number as its single
            // argument. Other rule types are not logged.
            if (Rule is MotionDetectionRule)
            {
                var motionRule = Rule as MotionDetectionRule;
                if (IsRuleEnabled())
                    _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.ChangeMdRuleToEnabled,
                                            currentUserName, null, motionRule.Channel.CoupledDevice, motionRule.Channel);
                else if (IsRuleDisabled())
                    _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.ChangeMdRuleToDisabled,
                                            currentUserName, null, motionRule.Channel.CoupledDevice, motionRule.Channel);
            }
            else if (Rule is AlarmInputRule)
            {
                var alarmRule = Rule as AlarmInputRule;
                var args = new[] {alarmRule.AlarmInputNumber.ToString()};
                if (IsRuleEnabled())
                    _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.ChangeLiRuleToEnabled,
                                            currentUserName, args, alarmRule.Device, null);
                else if (IsRuleDisabled())
                    _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.ChangeLiRuleToDisabled,
                                            currentUserName, args, alarmRule.Device, null);
            }
        }

        private bool IsRuleDisabled()
        {
            // This is true only for a change from any non-disabled status to Disabled.
            return (!Rule.Status.Equals(RuleStatus.Disabled) && Status.Equals(RuleStatus.Disabled));
        }

        private bool IsRuleEnabled()
        {
            // This is true only for a change from Disabled to any other status.
            return (Rule.Status.Equals(RuleStatus.Disabled) && !Status.Equals(RuleStatus.Disabled));
        }

        private static void Message(string message, bool autoSave = false)
        {
            // With autoSave true the message is suppressed entirely, so callers rely only on the
            // return value.
            if (!autoSave)
                MessageBox.Show(Application.Current.MainWindow, message, "Внимание!", MessageBoxButton.OK,
                                MessageBoxImage.Exclamation);
        }

        #endregion
    }

    #endregion
}
