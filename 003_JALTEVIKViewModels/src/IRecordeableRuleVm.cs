/*
 * Rule contract that adds a selector for the channels the rule records.
 */
using JALTEVIK.BusinessLogic.RuleService;
using Entities.DeviceOriented;


namespace JALTEVIK.ViewModels
{
    public interface IRecordeableRuleVm : IBaseRuleVm
    {
        IRecordedRuleChannelsSelectorVm RecordedRuleChannelsSelectorVm { get; }
    }
}
