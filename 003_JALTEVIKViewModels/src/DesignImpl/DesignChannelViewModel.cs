/*
 * Gives the designer a channel backed by a FakeChannel: Name reads and writes through to it,
 * Status is fixed at Connected, the stream list is empty and validation reports nothing.
 */
using System.Collections.Generic;
using Entities.DeviceOriented;
using Entities.DeviceOriented.Fakes;
using JALTEVIK.ViewModels.Surveillance;

namespace JALTEVIK.ViewModels.DesignImpl
{
    /// <summary>
    /// Sample-data channel for the designer: a connected channel with no streams.
    /// </summary>
    public class DesignChannelViewModel : IChannelViewModel
    {
        public DesignChannelViewModel()
        {
            // Name forwards to this FakeChannel, so the sample name is what the designer shows
            // until something sets a new one.
            ChannelModel = new FakeChannel { Name = "Канал" };
            StreamViewModelCollection = new List<IStreamViewModel>();
        }

        public IChannel ChannelModel { get; private set; }

        public string Name
        {
            get { return ChannelModel.Name; }
            set { ChannelModel.Name = value; }
        }

        public ChannelStatuses Status
        {
            get { return ChannelStatuses.Connected; }
        }

        public string IsRecordedStatus { get; set; }
        public IEnumerable<IStreamViewModel> StreamViewModelCollection { get; private set; }

        public void SaveChanges(string name)
        {
            throw new System.NotImplementedException();
        }

        public string this[string columnName]
        {
            // Returns null for every column, so a bound field never shows a validation error.
            get { return null; }
        }

        public string Error { get; private set; }
    }
}
