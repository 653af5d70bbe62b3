/*
 * Factory contract that creates the surveillance view model and the recorded-channel selector, one
 * instance per call.
 */
using JALTEVIK.ViewModels.Surveillance;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.BusinessLogic.Archive.Interfaces;

namespace JALTEVIK.ViewModels
{
    public interface IViewModelFactory
    {
        //Application level
        ISurveillanceViewModel GetSurveillanceViewModel();

        //Utility
        IRecordedRuleChannelsSelectorVm GetRecordedRuleChannelsSelectorVm();
    }
}
