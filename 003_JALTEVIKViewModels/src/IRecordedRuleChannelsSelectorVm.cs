/*
 * Contract for choosing a rule's recorded channels. A device tree offers candidates,
 * SelectedForAddition holds the picked tree items as plain objects, SelectedForRemoval holds the
 * chosen entries, and the add and remove commands act on those selections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using JALTEVIK.ViewModels.Surveillance;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels
{
    public interface IRecordedRuleChannelsSelectorVm : IViewModelBase
    {
        ObservableCollection<IChannelRecordSettingsVm> ChannelRecordSettingsVmCollection { get; }
        List<IChannelRecordSettingsVm> SelectedForRemoval { get; set; }
        List<object> SelectedForAddition { get; set; }
        DelegateCommand RemoveRecordeableChannelsCommand { get; }
        IDeviceTreeViewModel DeviceTreeViewModel { get; }
        DelegateCommand AddRecordeableChannelsCommand { get; }
    }
}
