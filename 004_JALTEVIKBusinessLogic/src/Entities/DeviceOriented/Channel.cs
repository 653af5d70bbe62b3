/*
 * Represents one channel of a device: its number, name, status and streams, with PropertyChanged
 * for name and status. The owning Device creates or updates it through Initialize when the device
 * reports the channel during login. The two month queries find which days of a month have
 * recordings. The quick one asks the device over a short session of its own, and the slow one
 * looks up the recordings with PlayBackDeviceRecord and tests each day against them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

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
            // A new channel gets a fresh guid and records the primary stream; the perimeter
            // overwrites both when it loads a stored channel.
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

        /// <summary>
        /// Every device of the program's protocol answers the month query.
        /// </summary>
        public bool IsQuickMonthQueryCheckRecordsSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Asked on a session of its own: "MONTH number year month", answered by "DAYS d,d,..."; none
        /// when the device cannot be reached.
        /// </summary>
        public IEnumerable<byte> QuickMonthQueryCheckRecords(DateTime month)
        {
            // A separate connection leaves the device's login session alone; null means the device
            // could not be reached.
            var connection = DeviceConnection.Open(CoupledDevice);
            if (connection == null)
                return new byte[0];
            using (connection)
            {
                try
                {
                    connection.Send("MONTH", Number.ToString(CultureInfo.InvariantCulture), month.Year.ToString(CultureInfo.InvariantCulture), month.Month.ToString(CultureInfo.InvariantCulture));
                    var fields = connection.ReceiveAnswer();
                    // Day numbers come as a comma list in the second field, so "DAYS 3,17" yields
                    // 3 and 17; an absent or empty list yields none.
                    if (fields != null && fields[0] == "DAYS" && fields.Length > 1 && fields[1].Length > 0)
                        return fields[1].Split(',').Select(day => byte.Parse(day, CultureInfo.InvariantCulture)).ToList();
                }
                catch (IOException)
                {
                }
            }
            // Reached after an I/O failure or an answer other than a non-empty DAYS list.
            return new byte[0];
        }

        public IEnumerable<byte> SlowMonthQueryCheckRecords(DateTime month)
        {
            var first = new DateTime(month.Year, month.Month, 1);
            var records = PlayBackDeviceRecord.Find(this, first, first.AddMonths(1));
            // A day counts when any record overlaps it, starting before the day ends and ending
            // after it starts. Example: in March, day 2 runs from March 2 00:00 to March 3 00:00,
            // so a record from March 1 23:00 to March 2 01:00 marks days 1 and 2.
            return Enumerable.Range(1, DateTime.DaysInMonth(month.Year, month.Month))
                .Where(day => records.Any(r => r.NetRecordFileInfo.StartTime < first.AddDays(day) && r.NetRecordFileInfo.EndTime > first.AddDays(day - 1)))
                .Select(day => (byte)day).ToList();
        }

        public event EventHandler OnChannelInitialized;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Takes what the device reported; the first report raises OnChannelInitialized.
        /// </summary>
        internal void Initialize(ChannelStatuses status, IEnumerable<IStream> streams)
        {
            // Streams and status are updated on every report, but OnChannelInitialized is raised
            // only on the first.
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
