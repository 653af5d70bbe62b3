/*
 * Declares the record modes screen contract: the device list, a settable selection collection, the
 * selected channel, a save command, and methods that copy one channel's mode to given channels or
 * to all channels.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;

namespace JALTEVIK.ViewModels.Archive.Interface
{
    public interface IRecordModesViewModel
    {
        IEnumerable<IRecordModeDeviceViewModel> DeviceCollection { get; }
        ObservableCollection<IRecordModeDeviceViewModel> SelectedItems { get; set; }
        DelegateCommand SaveSettingsCommand { get; }

        IRecordModeChannelViewModel SelectedChannelViewModel { get; set; }

        void CopyChannelMode(IRecordModeChannelViewModel fromChannel, IEnumerable<IRecordModeChannelViewModel> toChannels);
        void CopyModeToAllChannels();
    }
}
