/*
 * Event data naming an alarm rule by its id, with either its rule type or its rule status; the
 * constructor used sets at most one of the two, and any one it doesn't set keeps its enum default
 * value.
 */
using JALTEVIK.BusinessLogic.RuleService;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public class AlarmRuleEventArgs : System.EventArgs
    {
        public long IdAlarmRule { get; private set; }
        public RuleType RuleType { get; private set; }
        public RuleStatus RuleStatus { get; private set; }

        public AlarmRuleEventArgs(long idAlarmRule, RuleType ruleType)
        {
            IdAlarmRule = idAlarmRule;
            RuleType = ruleType;
        }

        public AlarmRuleEventArgs(long idAlarmRule)
        {
            IdAlarmRule = idAlarmRule;
        }

        public AlarmRuleEventArgs(long idAlarmRule, RuleStatus ruleStatus)
        {
            IdAlarmRule = idAlarmRule;
            RuleStatus = ruleStatus;
        }

    }
}
