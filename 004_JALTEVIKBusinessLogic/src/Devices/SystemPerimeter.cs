/*
 * Keeps the live list of devices and a list of removed ones, mirrored in the devices and channels
 * tables. The constructor loads every device row with its channels, sets removed rows aside and
 * starts reconnecting the rest in the background. StartAddDevice tries logins on the calling
 * thread and stores a connected device; adding it to the observable list and raising
 * AddCompletedEvent then go through the captured context. RemoveDevice closes a device, moves it
 * between the lists and flags its row. One lock guards both lists and the add cancellation source,
 * and a device's alarms are forwarded while it is in the live list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data.Entity;
using System.Globalization;
using System.Linq;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Security;
using JALTEVIK.BusinessLogic.Security.Interfaces;
using JALTEVIK.BusinessLogic.SystemLog;
using JALTEVIK.Data;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Loads the stored devices (the present ones start connecting), adds, removes and closes them.
    /// An add's collection change and result reach the context the perimeter was made in (the UI
    /// thread of the program); the other events come on the thread that made them.
    /// </summary>
    public class SystemPerimeter : ISystemPerimeter
    {
        private readonly object _lock = new object();
        private readonly ISystemLog _systemLog;
        /// <summary>
        /// Captured when the perimeter is made; when it is null, InContext runs actions directly on
        /// the adding thread.
        /// </summary>
        private readonly SynchronizationContext _context = SynchronizationContext.Current;
        private readonly ObservableCollection<IDevice> _deviceCollection = new ObservableCollection<IDevice>();
        private readonly List<IDevice> _removedDeviceCollection = new List<IDevice>();
        /// <summary>
        /// Shared by every add in progress; CancelAddDevices swaps it for a fresh one so adds
        /// started later are unaffected.
        /// </summary>
        private CancellationTokenSource _addCancellation = new CancellationTokenSource();

        public SystemPerimeter(ISystemLog systemLog)
        {
            _systemLog = systemLog;
            // Passes the collection's own change notifications on with the perimeter as sender.
            _deviceCollection.CollectionChanged += (sender, e) =>
            {
                var handler = CollectionChanged;
                if (handler != null)
                    handler(this, e);
            };
            using (var db = new JalteVikEntities())
            {
                // All device rows are read, with their channels, before any connection starts.
                foreach (var row in db.devices.Include(d => d.channels).ToList())
                {
                    // Each row becomes a Device with its stored id, guid and login; the casts
                    // narrow the stored port and alarm input count.
                    var device = new Device(row.ip, (int)row.port, row.login, row.password)
                    {
                        Id = row.id, DeviceGuid = new Guid(row.guid), Name = row.name,
                        DeviceType = (DeviceTypes)row.device_type_id, AlarmInPortNum = (byte)row.alarm_in_port_num
                    };
                    // Channels are added in channel_number order, so a device's Channels list
                    // follows its numbering.
                    foreach (var channelRow in row.channels.OrderBy(c => c.channel_number))
                        device.AddChannel(new Channel(device, channelRow.channel_number, channelRow.name)
                        {
                            Id = channelRow.id, ChannelGuid = new Guid(channelRow.guid), RecordStreamType = (StreamTypes)channelRow.rec_streamtype_id
                        });
                    // A removed device keeps its channels in memory so GetChannelById with
                    // searchRemoved and IsDeletedChannel still find them, but it gets no alarm
                    // handler and no connection.
                    if (row.is_removed != 0)
                    {
                        _removedDeviceCollection.Add(device);
                        continue;
                    }
                    device.Alarm += DeviceAlarm;
                    _deviceCollection.Add(device);
                    // Connecting runs on its own thread and retries while the device is
                    // disconnected, so the constructor does not wait for any device.
                    device.StartAuthorize();
                }
            }
        }

        public IEnumerable<IDevice> DeviceCollection
        {
            get { return _deviceCollection; }
        }

        public IEnumerable<IDevice> RemovedDeviceCollection
        {
            get { return _removedDeviceCollection; }
        }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        public event EventHandler<AddCompletedEventEventArgs> AddCompletedEvent;
        public event EventHandler<DeviceRemovalEventArgs> DeviceRemovalStarted;
        public event EventHandler<DeviceRemovalEventArgs> DeviceRemovalCompleted;
        public event EventHandler<AlarmEventArgs> AlarmEvent;

        public void StartAddDevice(IDevice device, IEnumerable<IPasswordsRecord> defaultPasswords, CancellationToken cancellationToken)
        {
            var newDevice = (Device)device;
            // With no default logins only the device's own login is tried; a non-null list is used
            // instead of the device's own login, not after it.
            var logins = defaultPasswords == null
                ? new List<Tuple<string, string>> { Tuple.Create(device.UserName, device.Password) }
                : defaultPasswords.Select(record => Tuple.Create(record.Login, record.Password)).ToList();
            CancellationTokenSource cancellation;
            lock (_lock)
                cancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, _addCancellation.Token);
            try
            {
                AddDevice(newDevice, logins, cancellation);
            }
            catch (ThreadAbortException)
            {
                // The add is over: its caller goes on as after a cancelled add.
                newDevice.Close();
                // ResetAbort stops the abort from going further, so the thread carries on after
                // the device is closed and nothing is raised.
                Thread.ResetAbort();
            }
        }

        public void CancelAddDevices()
        {
            CancellationTokenSource cancellation;
            lock (_lock)
            {
                cancellation = _addCancellation;
                _addCancellation = new CancellationTokenSource();
            }
            // Cancelled outside the lock; the registrations made in AddDevice run device.Close
            // synchronously during this call.
            cancellation.Cancel();
        }

        public void RemoveDevice(IDevice device)
        {
            // DeviceRemovalStarted comes before the close and DeviceRemovalCompleted after the row
            // is flagged, both on the calling thread.
            RaiseRemoval(DeviceRemovalStarted, device);
            device.Close();
            lock (_lock)
            {
                ((Device)device).Alarm -= DeviceAlarm;
                _deviceCollection.Remove(device);
                _removedDeviceCollection.Add(device);
            }
            // The row is flagged with a removal time rather than deleted, so its channels keep
            // their ids.
            using (var db = new JalteVikEntities())
            {
                var row = db.devices.Find(device.Id);
                row.is_removed = 1;
                row.removal_date = DateTime.Now;
                db.SaveChanges();
            }
            RaiseRemoval(DeviceRemovalCompleted, device);
        }

        public void CloseAllConnections()
        {
            // Only present devices are closed; removed ones were closed when they were removed.
            lock (_lock)
                foreach (var device in _deviceCollection)
                    device.Close();
        }

        public IChannel GetChannelById(long id, bool searchRemoved)
        {
            // Present devices are searched before removed ones, so a match on a live device comes
            // first.
            lock (_lock)
                return (searchRemoved ? _deviceCollection.Concat(_removedDeviceCollection) : _deviceCollection)
                    .SelectMany(device => device.Channels).FirstOrDefault(channel => channel.Id == id);
        }

        public bool IsDeletedChannel(long id)
        {
            lock (_lock)
                return _removedDeviceCollection.SelectMany(device => device.Channels).Any(channel => channel.Id == id);
        }

        /// <summary>
        /// Tries each login in turn until one connects or cancellation is requested; a cancellation
        /// closes the connection at once through the registration, so a running Authorize ends in
        /// its read. Example: with logins A, B and C where B connects, A fails, B sets Connected
        /// and C is never tried.
        /// </summary>
        private void AddDevice(Device device, List<Tuple<string, string>> logins, CancellationTokenSource cancellation)
        {
            bool cancelled;
            using (cancellation)
            {
                using (cancellation.Token.Register(device.Close))
                {
                    foreach (var login in logins.TakeWhile(login => !cancellation.IsCancellationRequested))
                    {
                        device.UserName = login.Item1;
                        device.Password = login.Item2;
                        device.Authorize();
                        if (device.Status == DeviceStatuses.Connected)
                            break;
                    }
                }
                // Read before the source is disposed, since the result is needed after the using
                // block.
                cancelled = cancellation.IsCancellationRequested;
            }
            // A cancelled add only closes the device; a failed one is also logged with its IP and
            // port and reported as unsuccessful.
            if (cancelled || device.Status != DeviceStatuses.Connected)
            {
                device.Close();
                if (cancelled)
                    return;
                _systemLog.AddLogRecord(DateTime.Now, SystemLogEventTypes.SystemMessages_AddDeviceError, AccountHelper.CurrentUserIdentityName,
                                        new[] { device.IP, device.Port.ToString(CultureInfo.InvariantCulture) });
                InContext(() => RaiseAddCompleted(false, device));
                return;
            }
            // Storing happens on this thread; only the list change and the event go through the
            // context, so CollectionChanged reaches the perimeter's creating thread.
            Store(device);
            InContext(() =>
            {
                lock (_lock)
                {
                    device.Alarm += DeviceAlarm;
                    _deviceCollection.Add(device);
                }
                RaiseAddCompleted(true, device);
            });
        }

        private void InContext(Action action)
        {
            if (_context == null)
                action();
            else
                _context.Post(state => action(), null);
        }

        private static void Store(Device device)
        {
            // Channels and their rows are kept in the same order so the ids filled in by
            // SaveChanges can be copied back by index.
            var channels = device.Channels.Cast<Channel>().ToList();
            var channelRows = channels.Select(channel => new channel
            {
                guid = channel.ChannelGuid.ToString(), name = channel.Name, channel_number = channel.Number,
                rec_streamtype_id = (long)channel.RecordStreamType
            }).ToList();
            var row = new device
            {
                vendor_id = (long)device.Vendor, device_type_id = (long)device.DeviceType, guid = device.DeviceGuid.ToString(),
                name = device.Name, ip = device.IP, port = device.Port, login = device.UserName, password = device.Password,
                addition_date = DateTime.Now, alarm_in_port_num = device.AlarmInPortNum
            };
            // The channel rows hang off the device row, so one SaveChanges inserts both and fills
            // in every generated id.
            channelRows.ForEach(row.channels.Add);
            using (var db = new JalteVikEntities())
            {
                db.devices.Add(row);
                db.SaveChanges();
            }
            device.Id = row.id;
            for (var i = 0; i < channels.Count; i++)
                channels[i].Id = channelRows[i].id;
        }

        /// <summary>
        /// Alarms arrive on the device's listening thread and are passed on there.
        /// </summary>
        private void DeviceAlarm(object sender, AlarmEventArgs e)
        {
            var handler = AlarmEvent;
            if (handler != null)
                handler(this, e);
        }

        private void RaiseAddCompleted(bool sucessful, IDevice device)
        {
            var handler = AddCompletedEvent;
            if (handler != null)
                handler(this, new AddCompletedEventEventArgs(sucessful, device));
        }

        private void RaiseRemoval(EventHandler<DeviceRemovalEventArgs> handler, IDevice device)
        {
            if (handler != null)
                handler(this, new DeviceRemovalEventArgs(device));
        }
    }
}
