/*
 * Declares a device-level record mode view model: the wrapped IDevice, its channel view models,
 * name, status, type text and a reconnect command.
 */
using System.Collections.Generic;
using Entities.DeviceOriented;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive.Interface
{
    public interface IRecordModeDeviceViewModel
    {
        IDevice DeviceModel { get; }

        IEnumerable<IRecordModeChannelViewModel> ChannelCollection { get; }
        string Name { get; }
        DeviceStatuses Status { get; }
        string DeviceType { get; }

        DelegateCommand ReconnectDeviceCommand { get; }
    }
}
