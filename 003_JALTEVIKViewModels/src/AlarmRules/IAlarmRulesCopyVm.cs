/*
 * Declares the contract for copying alarm rules: the source rules view model, a selected-rules
 * collection with a select-all flag, a save command with SaveEvent, and Execute and
 * CheckIsSelected calls.
 */
using System;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public interface IAlarmRulesCopyVm
    {
        IAlarmRulesVm AlarmRulesVm { get; }
        bool IsSelectedAll { get; set; }

        ObservableCollection<IAlarmRuleVm> SelectedRules { get; }

        string Title { get; }
        DelegateCommand SaveCommand { get; }

        event EventHandler SaveEvent;

        void Execute();

        void CheckIsSelected();
    }
}
