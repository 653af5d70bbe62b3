using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// One video channel of a device. Raises PropertyChanged for "Name" and "Status".
    /// </summary>
    public interface IChannel : INotifyPropertyChanged
    {
        long Id { get; }
        Guid ChannelGuid { get; }
        string Name { get; set; }
        IDevice CoupledDevice { get; }
        ChannelStatuses Status { get; }
        StreamTypes RecordStreamType { get; set; }
        IEnumerable<IStream> Streams { get; }

        /// <summary>
        /// Set once the device has reported the channel's streams.
        /// </summary>
        bool IsInitialized { get; }

        event EventHandler OnChannelInitialized;

        /// <summary>
        /// The device answers the month query itself (QuickMonthQueryCheckRecords).
        /// </summary>
        bool IsQuickMonthQueryCheckRecordsSupported { get; }

        /// <summary>The days of the month (1..31) that hold recordings of the channel on its device.</summary>
        IEnumerable<byte> QuickMonthQueryCheckRecords(DateTime month);

        /// <summary>The same days, found from the recordings the device lists for the month.</summary>
        IEnumerable<byte> SlowMonthQueryCheckRecords(DateTime month);
    }
}
