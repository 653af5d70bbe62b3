/*
 * Rule contract with a save-to-database command and a removal-completed event.
 */
using System;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels
{
    public interface ISaveableRuleVm : IViewModelBase
    {
        DelegateCommand SaveRuleToDataBaseCommand { get; }
        event EventHandler RuleModelRemovalCompleted;
    }
}
