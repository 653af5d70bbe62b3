/*
 * Drives the dialog that copies one alarm rule's status and schedule onto other rules chosen from
 * a list. The constructor makes every rule selectable except the source rule. SelectedRules holds
 * the choice, and setting IsSelectedAll fills or empties it. CheckIsSelected sets the checkbox
 * from the current selection and raises _unSelected, so the SelectedAll call inside the setter is
 * skipped and the choice is left as it is. Save writes the two values into the selected rules and
 * raises SaveEvent; nothing in this class persists the rules.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public class AlarmRulesCopyVm : ViewModelBase, IAlarmRulesCopyVm
    {
        private DelegateCommand _saveCommand;

        public event EventHandler SaveEvent;

        private bool _isSelectedAll;
        private readonly ObservableCollection<IAlarmRuleVm> _selectedRules = new ObservableCollection<IAlarmRuleVm>();
        private readonly IAlarmRuleVm _alarmRuleVm;
        private bool _unSelected;

        public AlarmRulesCopyVm(IAlarmRulesVm alarmRulesVm, IAlarmRuleVm alarmRuleVm, bool isSelectedAll)
        {
            // Runs before AlarmRulesVm is assigned; with false it only clears SelectedRules and
            // never reads AlarmRulesVm.
            SelectedAll(false);
            AlarmRulesVm = alarmRulesVm;
            _alarmRuleVm = alarmRuleVm;
            // True selects every rule in the list, the source rule included.
            IsSelectedAll = isSelectedAll;
            foreach (var rule in alarmRulesVm.Rules)
            {
                rule.IsEnabledSelected = true;
                if (rule == alarmRuleVm)
                {
                    rule.IsEnabledSelected = false;
                }
            }
        }

        internal void Save()
        {
            Execute();
        }

        public void Execute()
        {
            if (_alarmRuleVm == null) return;
            if (AlarmRulesVm.Rules != null && SelectedRules != null)
            {
                // If the source rule itself is selected, it just gets its own status and schedule
                // back.
                foreach (var ruleVm in SelectedRules)
                {
                    ruleVm.Status = _alarmRuleVm.Status;
                    ruleVm.Schedule = _alarmRuleVm.Schedule;
                }
            }
            if (SaveEvent != null) SaveEvent(this, new EventArgs());
        }

        public IAlarmRulesVm AlarmRulesVm { get; private set; }

        public bool IsSelectedAll
        {
            get { return _isSelectedAll; }
            set
            {
                _isSelectedAll = value;
                RaisePropertyChanged("IsSelectedAll");
                SelectedAll(value);
            }
        }

        private void SelectedAll(bool isSelectedAll)
        {
            // The flag is a one-shot guard: the first call after CheckIsSelected clears it and
            // returns without touching the selection.
            if (_unSelected)
            {
                _unSelected = false;
                return;
            }
            SelectedRules.Clear();
            if (isSelectedAll && AlarmRulesVm.Rules != null)
            {
                foreach (var rule in AlarmRulesVm.Rules)
                {
                    SelectedRules.Add(rule);
                }
            }
        }

        public void CheckIsSelected()
        {
            // The checkbox follows the selection: it is checked only when every rule that can be
            // selected (all but the source rule) is selected.
            if (AlarmRulesVm.Rules != null && AlarmRulesVm.Rules.Count(r => r.IsEnabledSelected) == SelectedRules.Count(r => r.IsEnabledSelected))
            {
                // Raising _unSelected makes the setter's SelectedAll call return at once, so the
                // checkbox changes but the selection is not rebuilt.
                _unSelected = true;
                IsSelectedAll = true;
            }

            if (AlarmRulesVm.Rules != null && AlarmRulesVm.Rules.Count(r => r.IsEnabledSelected) != SelectedRules.Count(r => r.IsEnabledSelected))
            {
                _unSelected = true;
                IsSelectedAll = false;
            }
        }

        public ObservableCollection<IAlarmRuleVm> SelectedRules { get { return _selectedRules; } }


        public string Title
        {
            // When there is no source rule, an empty name is placed into the title format.
            get { return string.Format(Resources.AlarmRulesCopyVm_Title, (_alarmRuleVm != null ? _alarmRuleVm.Name : "")); }
        }
        
        public DelegateCommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand(Save, true)); }
        }

    }
}
