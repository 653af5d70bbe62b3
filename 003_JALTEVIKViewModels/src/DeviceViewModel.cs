/*
 * Wraps a device model for the device tree and builds one ChannelViewModel per model channel at
 * construction. Name and Status read the model directly, and the model's change events are
 * re-raised under the same property names. SaveChanges stores the device through the repository,
 * and the reconnect command restarts authorization.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic.Repository.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// A device of the device tree with its channels; the device's Name and Status changes reach
    /// the view on the UI thread.
    /// </summary>
    public class DeviceViewModel : ViewModelBase, IDeviceViewModel
    {
        private readonly IDevice _deviceModel;
        private readonly IRepositoryManager _repositoryManager;
        private DelegateCommand _reconnectDeviceCommand;

        public DeviceViewModel(IDevice deviceModel, IRepositoryManager repositoryManager, ISystemLog systemLog, IDeviceTreeViewModel deviceTreeViewModel)
        {
            _deviceModel = deviceModel;
            _repositoryManager = repositoryManager;
            // CheckBeginInvokeOnUI raises the notification directly when already on the UI thread
            // and queues it otherwise, so a queued notification may arrive after the model has
            // changed again.
            _deviceModel.PropertyChanged += (sender, e) => DispatcherHelper.CheckBeginInvokeOnUI(() => RaisePropertyChanged(e.PropertyName));
            // The channels are copied into a list once, so channels added to the model later do
            // not appear here; each channel view model receives this view model.
            ChannelCollection = _deviceModel.Channels.Select(channel => (IChannelViewModel)new ChannelViewModel(channel, repositoryManager, systemLog, this)).ToList();
        }

        public IDevice DeviceModel
        {
            get { return _deviceModel; }
        }

        public IEnumerable<IChannelViewModel> ChannelCollection { get; private set; }

        public string Name
        {
            get { return _deviceModel.Name; }
            set { _deviceModel.Name = value; }
        }

        public DeviceStatuses Status
        {
            get { return _deviceModel.Status; }
        }

        public string DeviceType
        {
            get { return _deviceModel.DeviceType.ToString(); }
        }

        public DelegateCommand ReconnectDeviceCommand
        {
            // Always executable; it passes false to StartAuthorize, unlike the save in the device
            // settings, which passes true.
            get { return _reconnectDeviceCommand ?? (_reconnectDeviceCommand = new DelegateCommand(() => _deviceModel.StartAuthorize(false), true)); }
        }

        /// <summary>
        /// Stores the device under the given name, with its address and login.
        /// </summary>
        public void SaveChanges(string name)
        {
            // Update stores the whole model, so any address or login changes already made on it
            // are saved along with the name.
            _deviceModel.Name = name;
            _repositoryManager.DeviceRepository.Update(_deviceModel);
        }

        public string this[string columnName]
        {
            // No column ever reports an error, and Error is null as well.
            get { return null; }
        }

        public string Error
        {
            get { return null; }
        }
    }
}
