/*
 * Declares the contract for one alarm rule entry: a read-only Guid and wrapped RecordeableRule, an
 * editable name, schedule, status and alarm number, flags for change, validation, activity and
 * event collection, a schedule focus command and two Validate overloads.
 */
using System;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public interface IAlarmRuleVm
    {
        Guid Guid { get; }
        RecordeableRule Rule { get; }
        string Name { get; set; }
        bool IsDevice { get; }
        ISchedule Schedule { get; set; }
        RuleStatus Status { get; set; }
        bool IsRegisterEvent { get; set; }
        int AlarmNumber { get; set; }
        bool IsEnabledSelected { get; set; }

        void Update();

        /// <summary>
        /// autoSave defaults to false when omitted; the overload below checks the rule against a
        /// whole observable collection of rules instead.
        /// </summary>
        bool Validate(bool autoSave = false);

        bool Validate(System.Collections.ObjectModel.ObservableCollection<IAlarmRuleVm> rules);

        DelegateCommand GotFocusScheduleCommand { get; }

        bool IsAlarmRuleChanged { get; }

        bool ValidationFailed { get; set; }

        bool EventCollectionChanged { get; set; }

        bool AlarmRuleIsActive { get; set; }

        string AlarmRuleIsActiveText { get; }

        DateTime LastStartTime { get; }
    }
}
