/*
 * Exposes one IChannel to the views: Name, Status and the streams are read from the model, and
 * SaveChanges writes a new name through the channel repository. IsRecordedStatus is the only value
 * held here, and it is set from outside.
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
    /// A channel of the device tree (deviceViewModel, its device, is null outside the tree); the
    /// channel's Name and Status changes reach the view on the UI thread.
    /// </summary>
    public class ChannelViewModel : ViewModelBase, IChannelViewModel
    {
        private readonly IRepositoryManager _repositoryManager;
        private string _isRecordedStatus;

        public ChannelViewModel(IChannel channelModel, IRepositoryManager repositoryManager, ISystemLog systemLog, IDeviceViewModel deviceViewModel = null)
        {
            ChannelModel = channelModel;
            _repositoryManager = repositoryManager;
            // The model's property name is re-raised unchanged, so a model property with no member
            // of the same name here updates no binding.
            ChannelModel.PropertyChanged += (sender, e) => DispatcherHelper.CheckBeginInvokeOnUI(() => RaisePropertyChanged(e.PropertyName));
        }

        public IChannel ChannelModel { get; private set; }

        public IEnumerable<IStreamViewModel> StreamViewModelCollection
        {
            // New StreamViewModel objects are built on every read, so no state in them lasts from
            // one read to the next.
            get { return ChannelModel.Streams.Select(s => new StreamViewModel(ChannelModel, s)).ToList(); }
        }

        public string Name
        {
            get { return ChannelModel.Name; }
            // Setting Name changes only the model; it is stored when SaveChanges calls the
            // repository.
            set { ChannelModel.Name = value; }
        }

        public ChannelStatuses Status
        {
            get { return ChannelModel.Status; }
        }

        public string IsRecordedStatus
        {
            get { return _isRecordedStatus; }
            set
            {
                _isRecordedStatus = value;
                RaisePropertyChanged("IsRecordedStatus");
            }
        }

        /// <summary>
        /// Stores the channel under the given name.
        /// </summary>
        public void SaveChanges(string name)
        {
            // The name is put on the model before Update, so the stored channel carries it.
            ChannelModel.Name = name;
            _repositoryManager.ChannelRepository.Update(ChannelModel);
        }

        public string this[string columnName]
        {
            get { return null; }
        }

        public string Error
        {
            get { return null; }
        }
    }
}
