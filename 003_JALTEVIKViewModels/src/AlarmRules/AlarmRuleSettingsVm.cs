/*
 * Connects a rule list view model to a rule edit view model. The constructor builds the list,
 * subscribes to its add, edit and copy events, and then builds the editor over the list's own
 * Rules collection. Add and edit requests go to the editor. Copy requests are raised again from
 * this object's CopyEvent, so the sender becomes this settings object, not the list.
 */
using DevExpress.Xpf.Mvvm;

using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.AlarmRules
{
    #region public class AlarmRuleSettingsVm : ViewModelBase, IAlarmRuleSettingsVm

    public class AlarmRuleSettingsVm : ViewModelBase, IAlarmRuleSettingsVm
    {
        #region Constructors

        public AlarmRuleSettingsVm(IRuleService ruleService, IArchiveSettings archiveSettings,
            IDeviceTreeViewModel deviceTreeViewModel)
        {
            AlarmRulesVm = new AlarmRulesVm(ruleService, archiveSettings);
            AlarmRulesVm.AddEvent += AlarmRulesVm_AddEvent;
            AlarmRulesVm.EditEvent += AlarmRulesVm_EditEvent;
            AlarmRulesVm.CopyEvent += AlarmRulesVm_CopyEvent;
            // The editor is given the list's Rules collection, so it must be built after
            // AlarmRulesVm exists. Both view models then work on the same rule set.
            AlarmRuleEditVm = new AlarmRuleEditVm(ruleService, deviceTreeViewModel, AlarmRulesVm.Rules);
        }

        #endregion

        #region Public properties

        public IAlarmRulesVm AlarmRulesVm { get; private set; }
        public IAlarmRuleEditVm AlarmRuleEditVm { get; private set; }

        #endregion

        #region Public event handlers

        private void AlarmRulesVm_AddEvent(object sender, System.EventArgs e)
        {
            AlarmRuleEditVm.AddRule();
        }

        private void AlarmRulesVm_EditEvent(object sender, AlarmRuleEventArgs e)
        {
            AlarmRuleEditVm.EditRule(e.RuleType, e.IdAlarmRule, true);
        }

        private void AlarmRulesVm_CopyEvent(object sender, AlarmRuleCopySettingsEventArgs e)
        {
            // When nothing is subscribed to CopyEvent, the copy request is dropped without any
            // notice.
            if (CopyEvent != null)
                CopyEvent(this, e);
        }

        public event AlarmRuleCopySettingsEventHandler CopyEvent;

        #endregion
    }

    #endregion
}
