/*
 * Declares the device configuration contract: the device list with single and multiple selection,
 * Ip, Port, UserName and Password fields, a name, a save command, channel info and an info
 * message.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.DeviceConfig
{
    public interface IDeviceConfigViewModel
    {
        IEnumerable<IDeviceViewModel> DeviceCollection { get; }
        ObservableCollection<object> SelectedItems { get; set; }
        IDeviceViewModel SelectedItem { get; set; }

        string Ip { get; set; }
        int Port { get; set; }
        string UserName { get; set; }
        string Password { get; set; }

        DelegateCommand SaveConfigCommand { get; }

        string Name { get; set; }

        ObservableCollection<ChannelInfo> ChannelsInfoCollection { get; }

        string InfoMessage { get; }
    }
}
