/*
 * Models a networked device spoken to with a line protocol over a DeviceConnection. Authorize
 * opens a new session, logs in and reads the device type, alarm input count and CHANNEL lines. It
 * then starts a background listener that turns ALARM and MOTION lines into Alarm events until the
 * session ends. StartAuthorize runs Authorize on a background thread and keeps retrying while the
 * device stays disconnected, and Close stops both the retries and the current session. One lock
 * guards the channel list and the current connection, which Authorize, Close and Listen all
 * replace.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using API;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// A camera or recorder reached through a DeviceConnection at IP:Port; a device found by a
    /// search or typed in has Id 0 until the perimeter stores it.
    /// </summary>
    public class Device : IDevice
    {
        /// <summary>
        /// The wait between attempts while StartAuthorize keeps retrying.
        /// </summary>
        private static readonly TimeSpan RetryInterval = TimeSpan.FromSeconds(5);
        private readonly object _lock = new object();
        private readonly List<Channel> _channels = new List<Channel>();
        private DeviceConnection _connection;
        /// <summary>
        /// Set by Close and read by the retry thread without the lock, hence volatile.
        /// </summary>
        private volatile bool _closed;
        private string _name;
        private DeviceStatuses _status;

        public Device(string ip, int port, string userName, string password)
        {
            IP = ip;
            Port = port;
            UserName = userName;
            Password = password;
            // The name starts as the IP until one is set.
            _name = ip;
            DeviceGuid = Guid.NewGuid();
        }

        public long Id { get; internal set; }
        public Guid DeviceGuid { get; internal set; }
        public string IP { get; set; }
        public int Port { get; set; }
        public string UserName { get; set; }
        public string Password { get; set; }
        public DeviceTypes DeviceType { get; internal set; }
        public byte AlarmInPortNum { get; internal set; }

        public Vendor Vendor
        {
            get { return Vendor.Generic; }
        }

        public IEnumerable<IChannel> Channels
        {
            // Returns a copy, so callers can enumerate it while ReportChannel adds channels.
            get { lock (_lock) return _channels.ToList(); }
        }

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        public DeviceStatuses Status
        {
            get { return _status; }
            private set
            {
                _status = value;
                RaisePropertyChanged("Status");
            }
        }

        public event EventHandler<AuthorizationCompletedEventArgs> AuthorizationCompleted;
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The alarm inputs and motion the device reports while it is connected.
        /// </summary>
        internal event EventHandler<AlarmEventArgs> Alarm;

        internal void AddChannel(Channel channel)
        {
            lock (_lock)
                _channels.Add(channel);
        }

        public void Authorize()
        {
            DeviceConnection connection;
            try
            {
                connection = new DeviceConnection(IP, Port);
            }
            catch (SocketException)
            {
                Status = DeviceStatuses.Disconnected;
                return;
            }
            lock (_lock)
            {
                // A new login replaces and disposes any previous session, which ends that
                // session's listener.
                if (_connection != null)
                    _connection.Dispose();
                _connection = connection;
            }
            try
            {
                connection.Send("LOGIN", UserName ?? string.Empty, Password ?? string.Empty);
                // A successful answer starts with OK, followed by the device type name and the
                // alarm input count.
                var answer = connection.Receive();
                if (answer == null || answer[0] != "OK")
                {
                    connection.Dispose();
                    Status = DeviceStatuses.AuthorizationFailed;
                    return;
                }
                DeviceType = (DeviceTypes)Enum.Parse(typeof(DeviceTypes), answer[1]);
                AlarmInPortNum = byte.Parse(answer[2]);
                // CHANNEL lines carry number, name, status and a comma list of stream types; the
                // first line that is not CHANNEL ends the list and is dropped.
                for (var fields = connection.Receive(); fields != null && fields[0] == "CHANNEL"; fields = connection.Receive())
                    ReportChannel(int.Parse(fields[1]), fields[2], (ChannelStatuses)Enum.Parse(typeof(ChannelStatuses), fields[3]),
                                  fields[4].Split(',').Select(type => (IStream)new Stream((StreamTypes)Enum.Parse(typeof(StreamTypes), type))).ToList());
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The session ended before the login was through: the device closed it or Close did.
                connection.Dispose();
                Status = DeviceStatuses.Disconnected;
                return;
            }
            Status = DeviceStatuses.Connected;
            // The listener gets this connection rather than the field, so it can later tell
            // whether its session is still the current one.
            new Thread(() => Listen(connection)) { IsBackground = true }.Start();
        }

        public void StartAuthorize(bool performOnlyOneAttempt = false)
        {
            // Reset here so a device closed earlier can be connected again.
            _closed = false;
            new Thread(() =>
            {
                Authorize();
                // Retries only while Disconnected: success or AuthorizationFailed ends the loop,
                // and AuthorizationCompleted then reports whether it ended connected.
                while (!performOnlyOneAttempt && !_closed && Status == DeviceStatuses.Disconnected)
                {
                    Thread.Sleep(RetryInterval);
                    if (!_closed)
                        Authorize();
                }
                var handler = AuthorizationCompleted;
                if (handler != null)
                    handler(this, new AuthorizationCompletedEventArgs(Status == DeviceStatuses.Connected));
            }) { IsBackground = true }.Start();
        }

        public void Close()
        {
            // Set before taking the lock, so a retry loop waiting in Sleep will not log in again.
            _closed = true;
            lock (_lock)
            {
                // With no session open, the status is left as it is.
                if (_connection == null)
                    return;
                _connection.Dispose();
                _connection = null;
            }
            Status = DeviceStatuses.Disconnected;
        }

        private void ReportChannel(int number, string name, ChannelStatuses status, List<IStream> streams)
        {
            Channel channel;
            lock (_lock)
            {
                // A channel already known by number, such as one loaded from the database, is
                // updated; an unknown number adds a new channel with the reported name.
                channel = _channels.FirstOrDefault(c => c.Number == number);
                if (channel == null)
                    _channels.Add(channel = new Channel(this, number, name));
            }
            channel.Initialize(status, streams);
        }

        private void Listen(DeviceConnection connection)
        {
            try
            {
                // Each line is kind, number and "1" for active; ALARM numbers an alarm input,
                // MOTION a channel number.
                for (var fields = connection.Receive(); fields != null; fields = connection.Receive())
                {
                    var number = int.Parse(fields[1]);
                    var isActive = fields[2] == "1";
                    if (fields[0] == "ALARM")
                        RaiseAlarm(new DeviceAlarmInputEventArgs(this, number, isActive));
                    else if (fields[0] == "MOTION")
                        RaiseAlarm(new ChannelAlarmEventArgs(Channels.First(c => ((Channel)c).Number == number), isActive));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
            }
            // Only the listener of the current session clears it and sets Disconnected; a listener
            // whose session was replaced or closed leaves the state alone.
            lock (_lock)
            {
                if (_connection != connection)
                    return;
                _connection.Dispose();
                _connection = null;
            }
            Status = DeviceStatuses.Disconnected;
        }

        private void RaiseAlarm(AlarmEventArgs e)
        {
            var handler = Alarm;
            if (handler != null)
                handler(this, e);
        }

        private void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
