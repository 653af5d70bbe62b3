/*
 * Device view model contract with IDataErrorInfo validation. It exposes the device model, its
 * channels, the name, the status, a type string, a reconnect command, and SaveChanges taking the
 * name to store.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels
{
    public interface IDeviceViewModel : IDataErrorInfo
    {
        IDevice DeviceModel { get; }
        IEnumerable<IChannelViewModel> ChannelCollection { get; }
        string Name { get; set; }
        DeviceStatuses Status { get; }
        string DeviceType { get; }
        DelegateCommand ReconnectDeviceCommand { get; }
        void SaveChanges(string name);
    }
}
