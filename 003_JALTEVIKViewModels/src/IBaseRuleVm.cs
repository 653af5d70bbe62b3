/*
 * Base contract for a scheduled rule: a status, the available and selected schedules, and
 * LoadRule, plus saving from ISaveableRuleVm.
 */
using System.Collections.Generic;
using JALTEVIK.BusinessLogic.RuleService;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels
{
    public interface IBaseRuleVm : ISaveableRuleVm
    {
        RuleStatus RuleStatus { get; set; }
        IEnumerable<ScheduleVm> ScheduleVmCollection { get; }
        ScheduleVm SelectedScheduleVm { get; set; }
        void LoadRule();
        
    }
}
