/*
 * View model for one device's row on the recording-mode screen. It relays the device's status and
 * name changes to the UI thread and builds one RecordModeChannelViewModel per channel of the
 * device when it is constructed. It also exposes a command that restarts the device's
 * authorization. Release removes its own subscription and has each channel row remove theirs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using DevExpress.Xpf.Mvvm;
using Entities.DeviceOriented;
using GalaSoft.MvvmLight.Threading;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.ViewModels.Archive.Interface;

namespace JALTEVIK.ViewModels.Archive
{
    public class RecordModeDeviceViewModel : ViewModelBase, IRecordModeDeviceViewModel
    {
        private readonly IDevice _deviceModel;
        private readonly IArchiveSettings _archiveSettings;
        private DelegateCommand _reconnectDeviceCommand;

        public RecordModeDeviceViewModel(IDevice deviceModel, IArchiveSettings archiveSettings)
        {
            _deviceModel = deviceModel;
            _archiveSettings = archiveSettings;

            _deviceModel.PropertyChanged += _deviceModel_PropertyChanged;

            // The device's channels are read only once, here; the row collection is not rebuilt
            // afterwards.
            Init();
        }

        private void _deviceModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Status":
                    DispatcherHelper.CheckBeginInvokeOnUI(() => RaisePropertyChanged("Status"));
                    break;
                case "Name":
                    DispatcherHelper.CheckBeginInvokeOnUI(() => RaisePropertyChanged("Name"));
                    break;
                default:
                    break;
            }
        }

        void Init()
        {
            var collection = new ObservableCollection<IRecordModeChannelViewModel>();
            foreach (var channelModel in _deviceModel.Channels)
            {
                collection.Add(new RecordModeChannelViewModel(channelModel, _archiveSettings));
            }
            ChannelCollection = collection;
        }

        /// <summary>
        /// Lets go of the device's events, and its channel rows of theirs, once the screen has built
        /// its rows anew.
        /// </summary>
        public void Release()
        {
            _deviceModel.PropertyChanged -= _deviceModel_PropertyChanged;
            // The cast holds because Init fills the collection only with
            // RecordModeChannelViewModel instances.
            foreach (RecordModeChannelViewModel channelViewModel in ChannelCollection)
                channelViewModel.Release();
        }

        public IDevice DeviceModel { get { return _deviceModel; } }

        public IEnumerable<IRecordModeChannelViewModel> ChannelCollection { get; private set; }

        public string Name
        {
            get { return _deviceModel.Name; }
        }

        public DeviceStatuses Status
        {
            get { return _deviceModel.Status; }
        }

        public string DeviceType 
        {
            get
            {
                return _deviceModel.DeviceType.ToString();
            }
        }

        public DelegateCommand ReconnectDeviceCommand
        {
            get
            {
                // Created on first read and reused after that.
                return _reconnectDeviceCommand ?? (_reconnectDeviceCommand = new DelegateCommand(ReconnectDevice, true));
            }
        }

        private void ReconnectDevice()
        {
            _deviceModel.StartAuthorize(false);
        }
    }
}
