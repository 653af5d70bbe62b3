using System.Linq;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic.RuleService
{
    public class RuleService : IRuleService
    {
        public bool IsScheduleUsedInRules(long scheduleId)
        {
            using (var db = new JalteVikEntities())
            {
                return db.common_alarm_rule.Any(r => r.schedule_id == scheduleId);
            }
        }
    }
}
