namespace JALTEVIK.BusinessLogic.RuleService
{
    /// <summary>
    /// The alarm rules (the rules issue builds the rest of the service).
    /// </summary>
    public interface IRuleService
    {
        bool IsScheduleUsedInRules(long scheduleId);
    }
}
