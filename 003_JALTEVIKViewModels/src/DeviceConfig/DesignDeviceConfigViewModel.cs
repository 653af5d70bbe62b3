using System.Collections.Generic;
using System.Collections.ObjectModel;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using Entities.DeviceOriented.Fakes;

namespace JALTEVIK.ViewModels.DeviceConfig
{
    public class DesignDeviceConfigViewModel : IDeviceConfigViewModel
    {
        private IChannelViewModel channelViewModel;
        private readonly IDevice fakeDevice = new FakeDevice();
        private readonly IChannel fakeChannel = new FakeChannel();

        public DesignDeviceConfigViewModel()
        {
            // The channel view model is built first because ChannelInfo wraps it.
            channelViewModel = new ChannelViewModel(fakeChannel, null, null, null);
            DeviceCollection = new List<IDeviceViewModel>() {new DeviceViewModel(fakeDevice, null, null, null)};
            ChannelsInfoCollection = new ObservableCollection<ChannelInfo>() {new ChannelInfo(channelViewModel, null)};
        }

        public IEnumerable<IDeviceViewModel> DeviceCollection { get; private set; }

        public ObservableCollection<object> SelectedItems { get; set; }

        public IDeviceViewModel SelectedItem { get; set; }

        public string Ip { get; set; }

        public int Port { get; set; }
        
        public string UserName { get; set; }

        public string Password { get; set; }

        public DelegateCommand SaveConfigCommand { get; private set; }

        public string Name { get; set; }

        public ObservableCollection<ChannelInfo> ChannelsInfoCollection { get; private set; }

        public string InfoMessage { get; private set; }
    }
}
