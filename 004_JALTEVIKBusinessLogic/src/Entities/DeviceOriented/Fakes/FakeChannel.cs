/*
 * A placeholder IChannel with a fresh ChannelGuid and an empty stream list. It has Id 0, no
 * CoupledDevice and Unknown status, reports itself uninitialized and without quick month query
 * support, and both month queries return no days. Its two events are declared but never raised.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Entities.DeviceOriented.Fakes
{
    /// <summary>
    /// A placeholder channel: a "choose a channel" row or design-time data; it belongs to no device.
    /// </summary>
    public class FakeChannel : IChannel
    {
        public FakeChannel()
        {
            ChannelGuid = Guid.NewGuid();
            Streams = new List<IStream>();
        }

        public long Id { get; private set; }
        public Guid ChannelGuid { get; private set; }
        public string Name { get; set; }
        public IDevice CoupledDevice { get; private set; }
        public ChannelStatuses Status { get; private set; }
        public StreamTypes RecordStreamType { get; set; }
        public IEnumerable<IStream> Streams { get; private set; }
        public bool IsInitialized { get; private set; }

        public bool IsQuickMonthQueryCheckRecordsSupported { get; private set; }

        public IEnumerable<byte> QuickMonthQueryCheckRecords(DateTime month)
        {
            // An empty array, so a caller sees a month with no recorded days instead of null.
            return new byte[0];
        }

        public IEnumerable<byte> SlowMonthQueryCheckRecords(DateTime month)
        {
            return new byte[0];
        }

        public event EventHandler OnChannelInitialized;
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
