/*
 * Declares AlarmRuleEventHandler in the AlarmRules namespace and the IAlarmRulesVm contract in the
 * parent namespace. The contract exposes the rule list, the current selection and the schedules,
 * along with commands for add, edit, delete, save and copy. A view subscribes to its events: add
 * is a plain EventHandler, while edit, delete and status changes pass AlarmRuleEventArgs and copy
 * passes AlarmRuleCopySettingsEventArgs.
 */
using System;
using System.Collections.ObjectModel;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.AlarmRules;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public delegate void AlarmRuleEventHandler(object sender, AlarmRuleEventArgs e);
}

namespace JALTEVIK.ViewModels
{
    public interface IAlarmRulesVm
    {
        ObservableCollection<IAlarmRuleVm> Rules { get; }
        ObservableCollection<IAlarmRuleVm> SelectedRules { get; }
        ObservableCollection<ISchedule> Schedules { get; }

        DelegateCommand AddCommand { get; }
        DelegateCommand EditCommand { get; }
        DelegateCommand DeleteCommand { get; }
        DelegateCommand SaveCommand { get; }
        DelegateCommand CopySomeCommand { get; }
        DelegateCommand CopyAllCommand { get; }

        event EventHandler AddEvent;
        event AlarmRuleEventHandler EditEvent;
        event AlarmRuleEventHandler DeleteEvent;
        event AlarmRuleCopySettingsEventHandler CopyEvent;
        event AlarmRuleEventHandler AlarmRuleStatusChangedEvent;
    }
}
