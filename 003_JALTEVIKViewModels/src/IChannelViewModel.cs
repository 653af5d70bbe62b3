/*
 * Channel view model contract with IDataErrorInfo validation. Name is editable, Status is
 * read-only, the channel's streams are listed, and SaveChanges takes the name to store.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Entities.DeviceOriented;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels
{
    public interface IChannelViewModel : IDataErrorInfo
    {
        IChannel ChannelModel { get; }
        string Name { get; set; }
        ChannelStatuses Status { get; }
        string IsRecordedStatus { get; set; }
        IEnumerable<IStreamViewModel> StreamViewModelCollection { get; }
        void SaveChanges(string name);
    }
}
