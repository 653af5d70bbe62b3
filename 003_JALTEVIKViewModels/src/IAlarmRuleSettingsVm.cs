/*
 * Pairs the rule list with the rule editor and raises CopyEvent for copy requests.
 */
namespace JALTEVIK.ViewModels
{
    public interface IAlarmRuleSettingsVm
    {
        IAlarmRulesVm AlarmRulesVm { get; }
        IAlarmRuleEditVm AlarmRuleEditVm { get; }

        event AlarmRuleCopySettingsEventHandler CopyEvent;
    }
}
