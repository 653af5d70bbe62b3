/*
 * Builds the surveillance view model and the recorded-channel selector from business-logic
 * services handed in once through the constructor. Every view model it creates receives the same
 * service instances. Each one also gets a device tree view model resolved from the global service
 * locator at the moment of creation.
 */
using JALTEVIK.BusinessLogic;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Archive.ManualRecordController;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.RuleService;
using JALTEVIK.ViewModels.Surveillance;
using CommonServiceLocator;

namespace JALTEVIK.ViewModels
{
    public class ViewModelFactory : IViewModelFactory
    {
        private readonly ISurveillanceGridManager _surveillanceGridManager;
        private readonly IRepository<IGridScheme> _gridSchemeRepository;
        private readonly IRuleService _ruleService;
        private readonly IArchiveSettings _archiveSettings;
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly ManualRecordControllerManager _manualRecordControllerManager;
        private readonly ISurveillanceSystemGridRepository _surveillanceSystemGridRepository;
        
        public ViewModelFactory(ISurveillanceGridManager surveillanceGridManager, IRepository<IGridScheme> gridSchemeRepository, 
            IRuleService ruleService, IArchiveSettings archiveSettings, ISystemPerimeter systemPerimeter,
            ManualRecordControllerManager manualRecordControllerManager, ISurveillanceSystemGridRepository surveillanceSystemGridRepository)
        {
            _surveillanceGridManager = surveillanceGridManager;
            _gridSchemeRepository = gridSchemeRepository;
            _ruleService = ruleService;
            _archiveSettings = archiveSettings;
            _systemPerimeter = systemPerimeter;
            _manualRecordControllerManager = manualRecordControllerManager;
            _surveillanceSystemGridRepository = surveillanceSystemGridRepository;
        }

        public ISurveillanceViewModel GetSurveillanceViewModel()
        {
            // A new SurveillanceViewModel is constructed on every call, so two calls yield two
            // distinct objects that share the stored services.
            return new SurveillanceViewModel(_gridSchemeRepository, _surveillanceGridManager, getNewDeviceTreeViewModel(), _systemPerimeter, _manualRecordControllerManager, _surveillanceSystemGridRepository, _archiveSettings);
        }

        public IRecordedRuleChannelsSelectorVm GetRecordedRuleChannelsSelectorVm()
        {
            // Only the device tree view model is passed, so the selector gets none of the stored
            // services.
            return new RecordedRuleChannelsSelectorVm(getNewDeviceTreeViewModel());
        }

        private IDeviceTreeViewModel getNewDeviceTreeViewModel()
        {
            // Resolved through CommonServiceLocator, so ServiceLocator.Current must be configured
            // before either factory method runs. Whether each call yields a fresh instance depends
            // on how IDeviceTreeViewModel is registered there.
            return ServiceLocator.Current.GetInstance<IDeviceTreeViewModel>();
        }

    }
}
