/*
 * Keeps an editable copy of the selected device's settings. Setting SelectedItem copies the
 * model's address, port, login, password and name into bindable properties, along with one
 * ChannelInfo per channel. Edits stay in these copies until SaveConfigCommand writes them back,
 * stores the device and each channel name through their SaveChanges, and then reconnects the
 * device. The device list is read from the shared device tree.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.ViewModels.AlarmRules;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.DeviceConfig
{
    /// <summary>
    /// The settings of the selected device: address, login, name and channel names; saving stores
    /// them and reconnects the device.
    /// </summary>
    public class DeviceConfigViewModel : ViewModelBase, IDeviceConfigViewModel
    {
        private readonly IDeviceTreeViewModel _deviceTreeViewModel;
        private IDeviceViewModel _selectedItem;
        private DelegateCommand _saveConfigCommand;
        private string _ip;
        private int _port;
        private string _userName;
        private string _password;
        private string _name;
        private string _infoMessage;

        public DeviceConfigViewModel(IDeviceTreeViewModel deviceTreeViewModel)
        {
            _deviceTreeViewModel = deviceTreeViewModel;
            ChannelsInfoCollection = new ObservableCollection<ChannelInfo>();
        }

        public IEnumerable<IDeviceViewModel> DeviceCollection
        {
            // The filter runs again on every read, so devices added to the tree later appear here;
            // entries whose model is a FakeIntegrationClientDevice are left out.
            get { return _deviceTreeViewModel.DeviceCollection.Where(device => !(device.DeviceModel is FakeIntegrationClientDevice)); }
        }

        public ObservableCollection<object> SelectedItems { get; set; }

        public IDeviceViewModel SelectedItem
        {
            get { return _selectedItem; }
            set
            {
                _selectedItem = value;
                // With a null selection every field is cleared: the strings become null and Port
                // becomes 0.
                var device = value == null ? null : value.DeviceModel;
                Ip = device == null ? null : device.IP;
                Port = device == null ? 0 : device.Port;
                UserName = device == null ? null : device.UserName;
                Password = device == null ? null : device.Password;
                Name = device == null ? null : device.Name;
                // The collection is replaced rather than cleared, and its private auto-setter
                // raises nothing, so the explicit notification below is required. Each ChannelInfo
                // starts with the channel's current name.
                ChannelsInfoCollection = new ObservableCollection<ChannelInfo>(
                    value == null ? new ChannelInfo[0] : value.ChannelCollection.Select(channel => new ChannelInfo(channel, channel.Name)));
                RaisePropertiesChanged("SelectedItem", "ChannelsInfoCollection");
            }
        }

        public string Ip
        {
            get { return _ip; }
            set
            {
                _ip = value;
                RaisePropertyChanged("Ip");
            }
        }

        public int Port
        {
            get { return _port; }
            set
            {
                _port = value;
                RaisePropertyChanged("Port");
            }
        }

        public string UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
                RaisePropertyChanged("UserName");
            }
        }

        public string Password
        {
            get { return _password; }
            set
            {
                _password = value;
                RaisePropertyChanged("Password");
            }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public DelegateCommand SaveConfigCommand
        {
            // CanExecute only checks that a device is selected; SaveConfig depends on this because
            // it dereferences SelectedItem without a null check.
            get { return _saveConfigCommand ?? (_saveConfigCommand = new DelegateCommand(SaveConfig, () => SelectedItem != null)); }
        }

        public ObservableCollection<ChannelInfo> ChannelsInfoCollection { get; private set; }

        public string InfoMessage
        {
            get { return _infoMessage; }
            private set
            {
                _infoMessage = value;
                RaisePropertyChanged("InfoMessage");
            }
        }

        private void SaveConfig()
        {
            var device = SelectedItem.DeviceModel;
            device.IP = Ip;
            device.Port = Port;
            device.UserName = UserName;
            device.Password = Password;
            // The device view model's SaveChanges stores the whole model through the repository,
            // so the address and login must be assigned on the model above before this call or
            // they are not saved.
            SelectedItem.SaveChanges(Name);
            foreach (var channelInfo in ChannelsInfoCollection)
                channelInfo.ChannelViewModel.SaveChanges(channelInfo.Name);
            // Closing and then authorizing again makes the device reconnect with the new settings;
            // this passes true to StartAuthorize, while the tree's reconnect command passes false.
            device.Close();
            device.StartAuthorize(true);
            InfoMessage = Resources.DeviceConfig_Saved;
        }
    }
}
