/*
 * Builds the alarm rules screen from the rule service's three kinds of rule, wrapped as
 * AlarmRuleVm rows, and from the archive's schedules. Every command acts on the first item of
 * SelectedRules, and edit, delete and both copies are enabled only when that item has a rule. Add,
 * edit and copy do no work here; they raise events for the surrounding view to handle. Delete and
 * save call the rule service first and then raise their events.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.AlarmRules;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// Список правил тревоги: правила сервиса, расписания архива; сохранение записывает изменённые
    /// в списке состояние и расписание (с записями журнала).
    /// </summary>
    public class AlarmRulesVm : ViewModelBase, IAlarmRulesVm
    {
        private readonly IRuleService _ruleService;
        private DelegateCommand _addCommand, _editCommand, _deleteCommand, _saveCommand, _copySomeCommand, _copyAllCommand;

        public AlarmRulesVm(IRuleService ruleService, IArchiveSettings archiveSettings)
        {
            _ruleService = ruleService;
            Schedules = archiveSettings.ScheduleSettings.Schedules;
            SelectedRules = new ObservableCollection<IAlarmRuleVm>();
            // The three kinds are concatenated as RecordeableRule and ordered by Id, so kinds
            // interleave: an input rule with Id 3, an external rule with Id 1 and a motion rule
            // with Id 2 show as 1, 2, 3.
            Rules = new ObservableCollection<IAlarmRuleVm>(
                ruleService.AlarmInputRules.Cast<RecordeableRule>().Concat(ruleService.MotionDetectionRules)
                    .Concat(ruleService.AlarmExternalRules).OrderBy(r => r.Id).Select(r => new AlarmRuleVm(r)));
        }

        public ObservableCollection<IAlarmRuleVm> Rules { get; private set; }
        public ObservableCollection<IAlarmRuleVm> SelectedRules { get; private set; }
        public ObservableCollection<ISchedule> Schedules { get; private set; }

        public event EventHandler AddEvent;
        public event AlarmRuleEventHandler EditEvent;
        public event AlarmRuleEventHandler DeleteEvent;
        public event AlarmRuleCopySettingsEventHandler CopyEvent;
        public event AlarmRuleEventHandler AlarmRuleStatusChangedEvent;

        public DelegateCommand AddCommand
        {
            get { return _addCommand ?? (_addCommand = new DelegateCommand(() => { if (AddEvent != null) AddEvent(this, EventArgs.Empty); })); }
        }

        public DelegateCommand EditCommand
        {
            // The handler gets the Id together with the rule's kind, which ToRuleType takes from
            // the rule's runtime type.
            get { return _editCommand ?? (_editCommand = new DelegateCommand(() => Raise(EditEvent, new AlarmRuleEventArgs(Selected.Rule.Id, ToRuleType(Selected.Rule))), HasSelected)); }
        }

        public DelegateCommand DeleteCommand
        {
            get { return _deleteCommand ?? (_deleteCommand = new DelegateCommand(Delete, HasSelected)); }
        }

        public DelegateCommand SaveCommand
        {
            get { return _saveCommand ?? (_saveCommand = new DelegateCommand(Save)); }
        }

        public DelegateCommand CopySomeCommand
        {
            get { return _copySomeCommand ?? (_copySomeCommand = new DelegateCommand(() => Copy(false), HasSelected)); }
        }

        public DelegateCommand CopyAllCommand
        {
            get { return _copyAllCommand ?? (_copyAllCommand = new DelegateCommand(() => Copy(true), HasSelected)); }
        }

        private IAlarmRuleVm Selected
        {
            // Only the first selected row counts, so with several rows selected the commands act
            // on the one that entered SelectedRules first.
            get { return SelectedRules.FirstOrDefault(); }
        }

        private bool HasSelected()
        {
            return Selected != null && Selected.Rule != null;
        }

        internal void Save()
        {
            // Rows without a rule or without changes are skipped; each changed row gets Update
            // before its Rule is passed to SaveRule, and the status event carries the row's Status
            // after the save.
            foreach (var ruleVm in Rules.Where(r => r.Rule != null && r.IsAlarmRuleChanged).ToList())
            {
                ruleVm.Update();
                _ruleService.SaveRule(ruleVm.Rule);
                Raise(AlarmRuleStatusChangedEvent, new AlarmRuleEventArgs(ruleVm.Rule.Id, ruleVm.Status));
            }
        }

        // Удаление меняет и список, который редактор получает для проверки имён.
        private void Delete()
        {
            var ruleVm = Selected;
            // The service deletes first; the row then leaves both lists so Selected no longer
            // returns it, and the event reads its Id from the removed row's rule.
            _ruleService.DeleteRule(ruleVm.Rule);
            Rules.Remove(ruleVm);
            SelectedRules.Remove(ruleVm);
            Raise(DeleteEvent, new AlarmRuleEventArgs(ruleVm.Rule.Id));
        }

        private void Copy(bool isSelectedAll)
        {
            // isSelectedAll is true for CopyAllCommand and false for CopySomeCommand; the handler
            // receives the selected row itself, not its Id.
            if (CopyEvent != null)
                CopyEvent(this, new AlarmRuleCopySettingsEventArgs(Selected, isSelectedAll));
        }

        private void Raise(AlarmRuleEventHandler handler, AlarmRuleEventArgs e)
        {
            if (handler != null)
                handler(this, e);
        }

        private static RuleType ToRuleType(RecordeableRule rule)
        {
            // Any rule that is neither an AlarmInputRule nor a MotionDetectionRule is reported as
            // RuleType.External.
            return rule is AlarmInputRule ? RuleType.AlarmInput : rule is MotionDetectionRule ? RuleType.MotionDetection : RuleType.External;
        }
    }
}
