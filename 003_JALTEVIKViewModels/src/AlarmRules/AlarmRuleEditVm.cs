/*
 * Edit panel model for alarm rules. It follows the device tree's selection and, from the selected
 * item, decides which event kind applies: a device alarm input, channel motion detection, or an
 * external integration event. It then fills the list of free input numbers and proposes a name.
 * When the selection moves to another device or channel, the previous object is first handed to
 * the auto-save helper and only then replaced. Save builds a new rule or updates the loaded one,
 * validates it, persists it through the rule service and merges it into the Rules collection
 * shared with the caller. AddRule and both EditRule overloads start from Initialization, which
 * resets the panel and shows it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.AlarmRules
{
    /// <summary>
    /// Shows and hides the panel only through its Visibility property: Initialization makes it
    /// visible, while a successful Save and Cancel collapse it.
    /// </summary>
    public class AlarmRuleEditVm : ViewModelBase, IAlarmRuleEditVm
    {
        private readonly IRuleService _ruleService;
        /// <summary>
        /// The first selected tree item as of the last selection change: a DeviceViewModel, a
        /// ChannelViewModel, another item or null. NeedAutoSave compares the new selection against
        /// it before it is overwritten.
        /// </summary>
        private object _selectedObject;
        private ObservableCollection<AlarmNumberVm> _alarmNumbers = new ObservableCollection<AlarmNumberVm>();
        private string _name;
        /// <summary>
        /// Stays false until the first OnTreeDeviceSelectionChanged completes, so the first
        /// selection never triggers an auto-save of a previous object.
        /// </summary>
        bool _isInitalization;
        private bool _isEditRule;
        private AlarmRuleEventType _isEnabledEvent;
        private AlarmRuleEventType _isSelectedEvent;
        private AlarmNumberVm _alarmNumber;
        private Visibility _visibility;
        /// <summary>
        /// The same collection is given to the auto-save helper; the duplicate and used-number
        /// checks read it, and Save adds to it.
        /// </summary>
        private ObservableCollection<IAlarmRuleVm> Rules { get; set; }
        private readonly AutoSaveRuleHelper _autoSaveHelper;

        public AlarmRuleEditVm(IRuleService ruleService, IDeviceTreeViewModel deviceTreeViewModel,
            ObservableCollection<IAlarmRuleVm> rules)
        {
            _ruleService = ruleService;
            DeviceTreeViewModel = deviceTreeViewModel;

            Rules = rules;
            _isInitalization = false;
            // Hidden until AddRule or EditRule runs Initialization.
            Visibility = Visibility.Collapsed;
            // The events model must exist before the helper, which receives it together with the
            // same Rules collection.
            AlarmRuleEventsVm = new AlarmRuleEventsVm(deviceTreeViewModel);
            _autoSaveHelper = new AutoSaveRuleHelper(ruleService, this, AlarmRuleEventsVm, Rules);
        }

        /// <summary>
        /// Order matters here: the auto-save check and hand-off use _selectedObject while it still
        /// holds the previous item, and only afterwards is it replaced by the new first selected
        /// item.
        /// </summary>
        public void OnTreeDeviceSelectionChanged()
        {
            // The flag skips the call made before any selection was recorded.
            if (NeedAutoSave() && _isInitalization)
            {
                // The previous object goes to the helper, then the reactions grid is reset with
                // null for the new selection.
                _autoSaveHelper.AddRule(_selectedObject);
                AlarmRuleEventsVm.Initialization(null);
            }
            _selectedObject = null;
            if (DeviceTreeViewModel.SelectedItems != null && DeviceTreeViewModel.SelectedItems.Count > 0)
            {
                // Only the first selected item drives the panel; any others are ignored.
                _selectedObject = DeviceTreeViewModel.SelectedItems[0];
                InitializationSelectedObject(_selectedObject);
                _autoSaveHelper.InitializationSelectedObject(_selectedObject);
            }
            if (_selectedObject == null)
            {
                // With nothing selected, the rule being edited is dropped.
                AlarmRule = null;
            }
            _isInitalization = true;
        }

        /// <summary>
        /// An integration client device gives External, any other device gives Device with its
        /// input numbers, and a channel gives Channel only if Rules holds no motion detection rule
        /// for it; any other case leaves None.
        /// </summary>
        private void InitializationSelectedObject(object selectedObject)
        {
            // Both are reset first so that an unmatched object leaves None, which through
            // IsSelectedEvent's setter disables the reactions grid.
            IsEnabledEvent = AlarmRuleEventType.None;
            IsSelectedEvent = AlarmRuleEventType.None;
            if (selectedObject == null)
            {
                return;
            }

            if (selectedObject is DeviceViewModel)
            {
                if (((DeviceViewModel)selectedObject).DeviceModel is FakeIntegrationClientDevice)
                {
                    IsEnabledEvent = AlarmRuleEventType.External;
                    IsSelectedEvent = AlarmRuleEventType.External;
                }
                else
                {
                    var device = ((DeviceViewModel)selectedObject).DeviceModel;
                    FillAlarmNumbers(device);
                    IsEnabledEvent = AlarmRuleEventType.Device;
                    IsSelectedEvent = AlarmRuleEventType.Device;
                    // For a new rule the -1 entry, which FillAlarmNumbers always adds first, is
                    // chosen; setting AlarmNumber also regenerates Name through
                    // RefreshAlarmRuleEvents.
                    if (!IsEditRule && _alarmNumbers.Count > 0)
                    {
                        AlarmNumber = AlarmNumbers.FirstOrDefault(an => an.AlarmNumber == -1);
                    }
                }
            }
            else if (selectedObject is ChannelViewModel
                     && !IsExistMotionDetectionRule(((ChannelViewModel)selectedObject).ChannelModel))
            {
                IsEnabledEvent = AlarmRuleEventType.Channel;
                IsSelectedEvent = AlarmRuleEventType.Channel;
            }

            // Clearing Name here when there is no loaded rule makes the next check propose a name
            // from the selection.
            if (AlarmRule == null || (AlarmRule != null && AlarmRule.Rule == null))
            {
                Name = string.Empty;
            }

            if (string.IsNullOrWhiteSpace(Name))
            {
                Name = GenerateName();
            }
            else if (AlarmRule != null && string.IsNullOrWhiteSpace(Name))
            {
                Name = AlarmRule.Name;
            }
        }

        /// <summary>
        /// Loads an existing rule into the panel. The tree item is found by device Id for alarm
        /// input rules, by the coupled device's Id and then the channel Id for motion detection
        /// rules, and by DeviceGuid equal to the rule's UserGuid for external rules; if no item is
        /// found, nothing is added to the selection.
        /// </summary>
        public void EditRule(IAlarmRuleVm alarmRuleVm, bool isSelectedInTree = true)
        {
            if (alarmRuleVm == null)
            {
                return;
            }

            if (alarmRuleVm.Rule is AlarmInputRule)
            {
                var rule = alarmRuleVm.Rule as AlarmInputRule;
                var device = rule.Device;
                if (isSelectedInTree)
                {
                    var devVm =
                        DeviceTreeViewModel.DeviceCollection.FirstOrDefault(dev => dev.DeviceModel.Id == rule.Device.Id);
                    if (devVm != null)
                    {
                        DeviceTreeViewModel.SelectedItems.Add(devVm);
                    }
                }
                FillAlarmNumbers(device);
                // Null when no entry carries the rule's input number, for example a number above
                // the device's AlarmInPortNum.
                AlarmNumber = AlarmNumbers.FirstOrDefault(an => an.AlarmNumber == rule.AlarmInputNumber);
                IsEnabledEvent = AlarmRuleEventType.Device;
                IsSelectedEvent = AlarmRuleEventType.Device;
            }
            else if (alarmRuleVm.Rule is MotionDetectionRule)
            {
                var rule = alarmRuleVm.Rule as MotionDetectionRule;
                if (isSelectedInTree)
                {
                    var devVm =
                        DeviceTreeViewModel.DeviceCollection.FirstOrDefault(
                            dev => dev.DeviceModel.Id == rule.Channel.CoupledDevice.Id);
                    if (devVm != null)
                    {
                        var chanVm = devVm.ChannelCollection.FirstOrDefault(ch => ch.ChannelModel.Id == rule.Channel.Id);
                        if (chanVm != null)
                        {
                            DeviceTreeViewModel.SelectedItems.Add(chanVm);
                        }
                    }
                }
                // IsEditRule lets a channel that already has a motion detection rule keep the
                // Channel type while a rule for it is edited.
                if (!IsExistMotionDetectionRule(rule.Channel) || IsEditRule)
                {
                    IsEnabledEvent = AlarmRuleEventType.Channel;
                    IsSelectedEvent = AlarmRuleEventType.Channel;
                }
            }
            else if (alarmRuleVm.Rule is AlarmExternalRule)
            {
                var rule = alarmRuleVm.Rule as AlarmExternalRule;
                if (isSelectedInTree)
                {
                    var devVm =
                        DeviceTreeViewModel.DeviceCollection.FirstOrDefault(
                            dev => dev.DeviceModel.DeviceGuid == rule.UserGuid);
                    if (devVm != null)
                    {
                        DeviceTreeViewModel.SelectedItems.Add(devVm);
                    }
                }
                IsEnabledEvent = AlarmRuleEventType.External;
                IsSelectedEvent = AlarmRuleEventType.External;
            }
            // Assigned last so that it replaces the name generated when AlarmNumber was set above.
            Name = alarmRuleVm.Name;
        }

        /// <summary>
        /// Runs on each AlarmNumber assignment. Grid controls are enabled only for a real input
        /// number above zero, so the -1 entry disables them and a null value leaves them unchanged;
        /// the name is regenerated in every case.
        /// </summary>
        private void RefreshAlarmRuleEvents(AlarmNumberVm value)
        {
            if (AlarmRuleEventsVm != null && value != null)
            {
                AlarmRuleEventsVm.IsEnableControl = value.AlarmNumber > 0;
            }
            Name = GenerateName();
        }

        /// <summary>
        /// Returns an empty string when the event type and selected object don't fit, for example
        /// None, or Channel while a device is selected.
        /// </summary>
        private string GenerateName()
        {
            switch (IsSelectedEvent)
            {
                case AlarmRuleEventType.Device:
                    if (_selectedObject is DeviceViewModel)
                        return AlarmInputRule.ToName(((DeviceViewModel)_selectedObject).DeviceModel,
                            AlarmNumber != null ? AlarmNumber.AlarmNumber : -1);
                    break;
                case AlarmRuleEventType.Channel:
                    if (_selectedObject is ChannelViewModel)
                        return MotionDetectionRule.ToName(((ChannelViewModel)_selectedObject).ChannelModel);
                    break;
                case AlarmRuleEventType.External:
                    if (_selectedObject is DeviceViewModel
                        && ((DeviceViewModel)_selectedObject).DeviceModel is FakeIntegrationClientDevice)
                    {
                        var name =
                            ((DeviceViewModel)_selectedObject).DeviceModel.Name;
                        return AlarmExternalRule.ToName(name);
                    }
                    break;
            }
            return string.Empty;
        }

        /// <summary>
        /// With autoSave true, the text is dropped and no window is shown; otherwise a modal
        /// warning owned by the main window is displayed.
        /// </summary>
        private void Message(string message, bool autoSave = false)
        {
            if (!autoSave)
            {
                MessageBox.Show(Application.Current.MainWindow,
                    message,
                    "Внимание!",
                    MessageBoxButton.OK,
                    MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// True when the first tree item is a device or channel that differs from _selectedObject,
        /// by DeviceGuid or ChannelGuid, or when _selectedObject is not of the same kind. Example:
        /// the previous item was a channel and a device is now selected, so the cast gives null and
        /// the result is true. An empty selection or any other item type gives false.
        /// </summary>
        private bool NeedAutoSave()
        {
            if (DeviceTreeViewModel.SelectedItems != null && DeviceTreeViewModel.SelectedItems.Count > 0)
            {
                object previousDevice = null;
                var currentDevice = DeviceTreeViewModel.SelectedItems[0];
                if (currentDevice is DeviceViewModel)
                {
                    previousDevice = _selectedObject as DeviceViewModel;
                    if (previousDevice == null)
                    {// если девайс в дереве пустой - это первый выбор
                        return true;
                    }
                    return ((DeviceViewModel) currentDevice).DeviceModel.DeviceGuid !=
                           ((DeviceViewModel) previousDevice).DeviceModel.DeviceGuid;
                    
                }
                if (currentDevice is ChannelViewModel)
                {
                    previousDevice = _selectedObject as ChannelViewModel;
                    if (previousDevice == null)
                    {
                        return true;
                    }
                    return ((ChannelViewModel) currentDevice).ChannelModel.ChannelGuid !=
                           ((ChannelViewModel) previousDevice).ChannelModel.ChannelGuid;
                }
            }
            return false;
        }

        /// <summary>
        /// A null channel gives false; otherwise Rules is searched for a motion detection rule on
        /// the same channel Id.
        /// </summary>
        private bool IsExistMotionDetectionRule(IChannel channel)
        {
            if (channel == null)
            {
                return false;
            }
            return Rules.Any(r => r.Rule is MotionDetectionRule && ((MotionDetectionRule)r.Rule).Channel.Id == channel.Id);
        }

        /// <summary>
        /// Input numbers already taken by alarm input rules of this device, matched by device Id; a
        /// null or empty collection gives an empty list.
        /// </summary>
        private List<int> GetAlarmNumbersFromExistRules(IDevice device, ObservableCollection<IAlarmRuleVm> rules)
        {
            if (rules == null || !rules.Any())
            {
                return new List<int>();
            }
            return
                rules.Where(rule => rule.Rule is AlarmInputRule && ((AlarmInputRule)rule.Rule).Device.Id == device.Id)
                    .Select(rule => ((AlarmInputRule)rule.Rule).AlarmInputNumber)
                    .ToList();
        }

        /// <summary>
        /// Example: AlarmInPortNum 3 with an existing rule on input 2 gives -1 available, 1
        /// available, 2 taken and 3 available. With zero ports, only -1 is listed.
        /// </summary>
        private void FillAlarmNumbers(IDevice device)
        {
            // The adds below go through the getter into this fresh collection; assigning it back
            // at the end raises a single change notice once the list is full.
            _alarmNumbers = new ObservableCollection<AlarmNumberVm>();

            var existedNumbers = GetAlarmNumbersFromExistRules(device, Rules);
            AlarmNumbers.Add(new AlarmNumberVm(-1, true));
            for (int number = 1; number <= device.AlarmInPortNum; number++)
            {
                AlarmNumbers.Add(new AlarmNumberVm(number, !(existedNumbers.Contains(number))));
            }
            AlarmNumbers = _alarmNumbers;
        }

        /// <summary>
        /// Static, so its value is shared by every instance; Initialization resets it to false.
        /// </summary>
        public static bool SettingsChanged { get; set; }

        /// <summary>
        /// A new rule is built from the current selection; in edit mode the loaded wrapper is
        /// updated in place. The rule's own validation runs first, then the check against Rules,
        /// which warns about a duplicate name. Either failure sets ValidationFailed, which keeps
        /// the save command enabled in edit mode, and returns without persisting.
        /// </summary>
        internal void Save()
        {
            if (!IsEditRule)
            {
                var rule = CreateRecordeableRule();
                AlarmRule = new AlarmRuleVm(rule);
            }
            else
            {
                UpdateRule(AlarmRule);
            }
            if (!AlarmRule.Validate(false))
            {
                AlarmRule.ValidationFailed = true;
                return;
            }
            if (!AlarmRule.Validate(Rules))
            {
                Message(string.Format("Правило с именем \"{0}\" уже существует!", Name));
                AlarmRule.ValidationFailed = true;
                return;
            }

            // Persisted before Rules is touched, so an exception from the service leaves the
            // collection as it was.
            _ruleService.SaveRule(AlarmRule.Rule);

            // An entry matched by Guid, or by the same device and input, channel, or external
            // identity, only receives the new name; otherwise the wrapper itself is added.
            var existRuleVm = GetExistRule(Rules, AlarmRule);
            if (existRuleVm == null)
            {
                Rules.Add(AlarmRule);
            }
            else
            {
                existRuleVm.Name = AlarmRule.Name;
            }

            _autoSaveHelper.Save();

            Visibility = Visibility.Collapsed;
            // Clearing both flags lets CanExecuteSaveCommand report no pending change for this
            // rule.
            AlarmRule.ValidationFailed = false;
            AlarmRule.EventCollectionChanged = false;
        }

        /// <summary>
        /// Copies the panel's name and register flag to both the wrapper and its rule, writes the
        /// chosen input number into alarm input rules, and replaces the rule's recorded channel
        /// settings with those from the grid. Returns the same object, or null for null input.
        /// </summary>
        private IAlarmRuleVm UpdateRule(IAlarmRuleVm existRuleVm)
        {
            if (existRuleVm == null)
            {
                return null;
            }
            existRuleVm.IsRegisterEvent = AlarmRuleEventsVm.IsRegisterEvent;
            existRuleVm.Name = Name;

            existRuleVm.Rule.IsRegisterEvent = AlarmRuleEventsVm.IsRegisterEvent;
            existRuleVm.Rule.Name = Name;

            var alarmInput = existRuleVm.Rule as AlarmInputRule;
            if (alarmInput != null)
            {
                alarmInput.AlarmInputNumber = AlarmNumber.AlarmNumber;
            }

            // A copy is enumerated so that removing entries doesn't alter the sequence being
            // walked.
            foreach (var channelRecordSettings in existRuleVm.Rule.ReactionWithRecord.ChannelRecordSettings.ToList())
            {
                existRuleVm.Rule.ReactionWithRecord.RemoveRecordedChannelSetting(channelRecordSettings);
            }

            foreach (var channelRecordSettings
                in AlarmRuleEventsVm.GetReactionWithRecord().ChannelRecordSettings)
            {
                existRuleVm.Rule.ReactionWithRecord.AddRecordedChannel(channelRecordSettings);
            }

            return existRuleVm;
        }

        /// <summary>
        /// Each rule takes Name, the register flag and the reactions from the grid. An integration
        /// device gives an external rule with a fresh Guid and the device's DeviceGuid; any other
        /// device gives an alarm input rule; a channel gives a motion detection rule. Anything else
        /// gives null.
        /// </summary>
        public RecordeableRule CreateRecordeableRule()
        {
            RecordeableRule rule = null;
            if (_selectedObject is DeviceViewModel)
            {
                var device = (DeviceViewModel)_selectedObject;
                if (device.DeviceModel is FakeIntegrationClientDevice)
                {
                    rule = new AlarmExternalRule(Name, AlarmRuleEventsVm.IsRegisterEvent, Guid.NewGuid(),
                                                 device.DeviceModel.DeviceGuid,
                                                 AlarmRuleEventsVm.GetReactionWithRecord());
                }
                else
                {
                    // Without a chosen entry, the number from the current AlarmRule is used.
                    var number = AlarmNumber != null ? AlarmNumber.AlarmNumber : AlarmRule.AlarmNumber;
                    rule = new AlarmInputRule(Name, AlarmRuleEventsVm.IsRegisterEvent, device.DeviceModel, number,
                                              AlarmRuleEventsVm.GetReactionWithRecord());
                }
            }
            else if (_selectedObject is ChannelViewModel)
            {
                var channel = (ChannelViewModel)_selectedObject;
                rule = new MotionDetectionRule(Name, AlarmRuleEventsVm.IsRegisterEvent, channel.ChannelModel,
                                               AlarmRuleEventsVm.GetReactionWithRecord());
            }
            return rule;
        }

        /// <summary>
        /// Returns the first rule that matches the current one by any of the three checks, or null
        /// when either argument is null.
        /// </summary>
        internal IAlarmRuleVm GetExistRule(ObservableCollection<IAlarmRuleVm> rules, IAlarmRuleVm currentRuleVm)
        {
            if (rules == null || currentRuleVm == null)
            {
                return null;
            }
            return
                rules.FirstOrDefault(
                    r =>
                    ExistAlarmInputRule(r, currentRuleVm) || ExistMotionDetectionRule(r, currentRuleVm) ||
                    ExistExternalRule(r, currentRuleVm));
        }

        /// <summary>
        /// An equal wrapper Guid matches whatever the rule type. Otherwise both must be alarm input
        /// rules on the same DeviceGuid with the same input number; for example, inputs 2 and 3 on
        /// one device don't match.
        /// </summary>
        internal bool ExistAlarmInputRule(IAlarmRuleVm ruleVm, IAlarmRuleVm currentRuleVm)
        {
            if (ruleVm.Guid == currentRuleVm.Guid)
            {
                return true;
            }
            var currentRule = currentRuleVm.Rule as AlarmInputRule;
            if (currentRule == null)
            {
                return false;
            }
            var rule = ruleVm.Rule as AlarmInputRule;
            if (rule == null)
            {
                return false;
            }
            return currentRule.Device.DeviceGuid == rule.Device.DeviceGuid &&
                   currentRule.AlarmInputNumber == rule.AlarmInputNumber;
        }


        /// <summary>
        /// Like the alarm input check, but two motion detection rules match when their channels
        /// have the same ChannelGuid.
        /// </summary>
        internal bool ExistMotionDetectionRule(IAlarmRuleVm ruleVm, IAlarmRuleVm currentRuleVm)
        {
            if (ruleVm.Guid == currentRuleVm.Guid)
            {
                return true;
            }
            var currentRule = currentRuleVm.Rule as MotionDetectionRule;
            if (currentRule == null)
            {
                return false;
            }
            var rule = ruleVm.Rule as MotionDetectionRule;
            if (rule == null)
            {
                return false;
            }
            return currentRule.Channel.ChannelGuid == rule.Channel.ChannelGuid;
        }

        /// <summary>
        /// Two external rules match only when both the rule Guid and the UserGuid are equal.
        /// </summary>
        internal bool ExistExternalRule(IAlarmRuleVm ruleVm, IAlarmRuleVm currentRuleVm)
        {
            if (ruleVm.Guid == currentRuleVm.Guid)
            {
                return true;
            }
            var currentRule = currentRuleVm.Rule as AlarmExternalRule;
            if (currentRule == null)
            {
                return false;
            }
            var rule = ruleVm.Rule as AlarmExternalRule;
            if (rule == null)
            {
                return false;
            }
            return currentRule.Guid == rule.Guid && currentRule.UserGuid == rule.UserGuid;
        }

        /// <summary>
        /// Subscribers are notified first, then the panel hides; nothing is saved or rolled back
        /// here.
        /// </summary>
        internal void Cancel()
        {
            if (CancelEvent != null)
            {
                CancelEvent(this, new EventArgs());
            }
            Visibility = Visibility.Collapsed;
        }


        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        /// <summary>
        /// Every assignment, even of the same value, refreshes grid enablement and regenerates Name
        /// before notifying.
        /// </summary>
        public AlarmNumberVm AlarmNumber
        {
            get { return _alarmNumber; }
            set
            {
                _alarmNumber = value;
                RefreshAlarmRuleEvents(value);
                RaisePropertyChanged("AlarmNumber");
            }
        }

        public IAlarmRuleVm AlarmRule { get; private set; }

        public IDeviceTreeViewModel DeviceTreeViewModel { get; private set; }

        public IAlarmRuleEventsVm AlarmRuleEventsVm { get; private set; }

        public ObservableCollection<AlarmNumberVm> AlarmNumbers
        {
            get { return _alarmNumbers; }
            set
            {
                _alarmNumbers = value;
                RaisePropertyChanged("AlarmNumbers");
            }
        }

        public AlarmRuleEventType IsEnabledEvent
        {
            get { return _isEnabledEvent; }
            set
            {
                _isEnabledEvent = value;
                RaisePropertyChanged("IsEnabledEvent");
            }
        }

        /// <summary>
        /// None disables the grid controls and any other type enables them. A later AlarmNumber
        /// assignment can disable them again; for a plain device, Device enables them and the
        /// following -1 number disables them.
        /// </summary>
        public AlarmRuleEventType IsSelectedEvent
        {
            get { return _isSelectedEvent; }
            set
            {
                _isSelectedEvent = value;
                if (AlarmRuleEventsVm != null)
                {
                    AlarmRuleEventsVm.IsEnableControl = value != AlarmRuleEventType.None;
                }
                RaisePropertyChanged("IsSelectedEvent");
            }
        }

        public bool IsEditRule
        {
            get { return _isEditRule; }
            set
            {
                _isEditRule = value;
                RaisePropertyChanged("IsEditRule");
            }
        }

        public Visibility Visibility
        {
            get { return _visibility; }
            set
            {
                _visibility = value;
                RaisePropertyChanged("Visibility");
            }
        }

        public bool EnableIntegration
        {
            // Read from the global application settings on every access.
            get { return ApplicationSettings.EnableIntegration; }
        }

        /// <summary>
        /// The kind of rule is decided by the next tree selection after the reset.
        /// </summary>
        public void AddRule()
        {
            Initialization();
        }

        private void Initialization()
        {
            AlarmRule = null;
            // The list is replaced by one holding only the default number, so no device's inputs
            // or earlier defaults stay in it.
            AlarmNumbers = new ObservableCollection<AlarmNumberVm> { AlarmNumberVm.GetDefault() };
            // Setting AlarmNumber here runs GenerateName with the old event type and selection;
            // that name is then overwritten by the empty Name below.
            AlarmNumber = AlarmNumbers[0];
            AlarmRuleEventsVm.IsRegisterEvent = false;
            AlarmRuleEventsVm.IsEnableControl = false;
            AlarmRuleEventsVm.ResetEnabledChannel();
            IsEditRule = false;
            IsEnabledEvent = AlarmRuleEventType.None;
            IsSelectedEvent = AlarmRuleEventType.None;
            Name = "";
            DeviceTreeViewModel.SelectedItems.Clear();
            _selectedObject = null;
            SettingsChanged = false;
            _autoSaveHelper.Clear();
            Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Throws ArgumentException when the service returns no rule. IsEditRule is set before the
        /// other overload runs so its channel check accepts a channel that already has a rule, and
        /// the grid is loaded with the rule last.
        /// </summary>
        public void EditRule(RuleType ruleType, long idRule, bool isSelectedInTree = true)
        {
            Initialization();
            var rule = _ruleService.GetRule(ruleType, idRule);
            if (rule == null)
            {
                throw new ArgumentException("idRule");
            }
            IsEditRule = true;
            AlarmRule = new AlarmRuleVm(rule);
            EditRule(AlarmRule, isSelectedInTree);
            AlarmRuleEventsVm.Initialization(AlarmRule);
        }

        #region Implementation of IAlarmRuleEditVm

        public DelegateCommand SaveCommand
        {
            // Created on first access and reused afterwards.
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand(() => Save(), CanExecuteSaveCommand)); }
        }

        /// <summary>
        /// New rules are always savable. In edit mode a save is allowed only when something differs
        /// from the loaded rule or the last validation failed. The name comparison is ordinal and
        /// case-sensitive, so "Door" and "door" count as a change.
        /// </summary>
        private bool CanExecuteSaveCommand()
        {
            if (!IsEditRule)
            {
                return true;
            }

            return
                !AlarmRule.Name.Equals(Name)
                || AlarmRule.IsRegisterEvent != AlarmRuleEventsVm.IsRegisterEvent
                || EventChanged
                || AlarmRule.ValidationFailed
                || AlarmRule.EventCollectionChanged;
        }

        /// <summary>
        /// Compares each reaction of the grid with the rows held by the rule service by Id. Any
        /// difference in duration, channel, recording or alarm-window flag counts as a change.
        /// </summary>
        private bool EventChanged
        {
            get
            {
                // Only rows with matching Id are compared, so a grid row with no stored
                // counterpart doesn't make this true. The grid's reactions are rebuilt for each
                // stored row.
                return
                    _ruleService.RuleReactions.Any(x => AlarmRuleEventsVm.GetReactionWithRecord().ChannelRecordSettings.Any(y =>
                        y.Id == x.id && (
                                            y.Duration != x.duration
                                            || y.Channel.Id != x.channel_id
                                            || y.IsRecording != Convert.ToBoolean(x.is_recording)
                                            || !(y.IsShowWindow == Convert.ToBoolean(x.show_in_alarm_window))
                                        )));
            }
        }

        #endregion

        #region Implementation of IAlarmRuleEditVm

        private DelegateCommand _saveCommand;
        private DelegateCommand _cancelCommand;
        public DelegateCommand CancelCommand
        {
            // Created on first access; it has no can-execute condition.
            get { return _cancelCommand ?? (_cancelCommand = new DelegateCommand(() => Cancel())); }
        }

        public event EventHandler SaveEvent;

        public event EventHandler CancelEvent;

        #endregion
    }
}
