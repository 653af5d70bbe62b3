using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// A channel of a Device, kept in channels; Number is its channel_number on the device.
    /// </summary>
    public class Channel : IChannel
    {
        private string _name;
        private ChannelStatuses _status;

        public Channel(IDevice device, int number, string name)
        {
            CoupledDevice = device;
            Number = number;
            _name = name;
            ChannelGuid = Guid.NewGuid();
            RecordStreamType = StreamTypes.Primary;
            Streams = new List<IStream>();
        }

        public long Id { get; internal set; }
        public Guid ChannelGuid { get; internal set; }
        public int Number { get; private set; }
        public IDevice CoupledDevice { get; private set; }
        public StreamTypes RecordStreamType { get; set; }
        public IEnumerable<IStream> Streams { get; private set; }
        public bool IsInitialized { get; private set; }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public ChannelStatuses Status
        {
            get { return _status; }
            internal set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        public event EventHandler OnChannelInitialized;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes what the device reported; the first report raises OnChannelInitialized.
        /// </summary>
        internal void Initialize(ChannelStatuses status, IEnumerable<IStream> streams)
        {
            Streams = streams;
            Status = status;
            if (IsInitialized)
                return;
            IsInitialized = true;
            var handler = OnChannelInitialized;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
