using System;
using System.Collections.Generic;
using Entities.DeviceOriented;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// The alarm rules with their reactions, kept in common_alarm_rule and the tables beside it.
    /// </summary>
    public interface IRuleService
    {
        bool IsScheduleUsedInRules(long scheduleId);

        /// <summary>The stored rule of that type and id (the same instance each time), or null.</summary>
        RecordeableRule GetRule(RuleType ruleType, long id);
        /// <summary>Stores a new rule or writes back a stored one with its reactions.</summary>
        void SaveRule(RecordeableRule rule);
        void DeleteRule(RecordeableRule rule);

        /// <summary>The stored reaction rows.</summary>
        IEnumerable<rule_reaction_with_record> RuleReactions { get; }
        IEnumerable<AlarmInputRule> AlarmInputRules { get; }
        IEnumerable<MotionDetectionRule> MotionDetectionRules { get; }
        IEnumerable<AlarmExternalRule> AlarmExternalRules { get; }

        /// <summary>An alarm of the perimeter that a rule passed on (see RecordeableRule.AlarmEvent).</summary>
        event EventHandler<AlarmEventArgs> AlarmEvent;
    }
}
