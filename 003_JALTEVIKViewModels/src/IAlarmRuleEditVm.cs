/*
 * Contract for the alarm rule editor. It exposes the rule name, the enabled and selected event
 * kinds as AlarmRuleEventType, the rule under edit, its device tree, its event grid, the alarm
 * numbers and the editor's visibility. AddRule and EditRule start an edit, and SaveEvent and
 * CancelEvent report how it ended.
 */
using System;
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.AlarmRules;
using JALTEVIK.ViewModels.Surveillance;
using DevExpress.Xpf.Mvvm;
using System.Windows;

namespace JALTEVIK.ViewModels
{
    public interface IAlarmRuleEditVm
    {
        String Name { get; set; }
        AlarmRuleEventType IsEnabledEvent { get; set; }
        AlarmRuleEventType IsSelectedEvent { get; set; }
        Boolean IsEditRule { get; set; }
        IAlarmRuleVm AlarmRule { get; }
        IDeviceTreeViewModel DeviceTreeViewModel { get; }
        IAlarmRuleEventsVm AlarmRuleEventsVm { get; }
        ObservableCollection<AlarmNumberVm> AlarmNumbers { get; }
        AlarmNumberVm AlarmNumber { get; }
        System.Windows.Visibility Visibility { get; set; }
        Boolean EnableIntegration { get; }

        void AddRule();
        /// <summary>
        /// isSelectedInTree defaults to true, so a caller opening a rule without a tree selection
        /// must pass false explicitly.
        /// </summary>
        void EditRule(RuleType ruleType, long idRule, bool isSelectedInTree = true);
        DelegateCommand SaveCommand { get; }
        DelegateCommand CancelCommand { get; }

        event EventHandler SaveEvent;
        event EventHandler CancelEvent;
    }
}
