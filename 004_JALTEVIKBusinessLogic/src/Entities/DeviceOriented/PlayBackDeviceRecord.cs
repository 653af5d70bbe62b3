using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// Начало и конец записи, хранящейся на устройстве
    /// </summary>
    public class NetRecordFileInfo
    {
        public DateTime StartTime { get; internal set; }
        public DateTime EndTime { get; internal set; }
    }

    /// <summary>
    /// Время кадра воспроизводимой записи
    /// </summary>
    public class FrameInfoEventArgs : EventArgs
    {
        public FrameInfoEventArgs(DateTime dateTime)
        {
            DateTime = dateTime;
        }

        public DateTime DateTime { get; private set; }
    }

    /// <summary>
    /// One recording kept on a device, played back on a session of its own: "PLAY number ticks"
    /// starts it at a time (DateTime ticks), the device answers a "FRAME ticks data" line a frame
    /// and "END"; "PAUSE 1|0" and "SPEED -3..3" (the frame interval is halved a step) steer it, and
    /// closing the session stops it. The recordings of a channel: "RECORDS number from to",
    /// answered by "RECORD start end" lines and "END".
    /// </summary>
    public class PlayBackDeviceRecord
    {
        private const int MinSpeed = -3;
        private const int MaxSpeed = 3;
        private readonly object _lock = new object();
        private DeviceConnection _connection;
        private int _speed;

        public PlayBackDeviceRecord(IChannel channel, DateTime startTime, DateTime endTime)
        {
            CoupledChannel = channel;
            NetRecordFileInfo = new NetRecordFileInfo { StartTime = startTime, EndTime = endTime };
        }

        public IChannel CoupledChannel { get; private set; }
        public NetRecordFileInfo NetRecordFileInfo { get; private set; }

        /// <summary>
        /// Raised on the playback's thread for each frame the device sends.
        /// </summary>
        public event EventHandler<FrameInfoEventArgs> NewFrameInfo;

        /// <summary>
        /// The recordings the channel's device keeps between from and to; none when it cannot be
        /// reached.
        /// </summary>
        public static List<PlayBackDeviceRecord> Find(IChannel channel, DateTime from, DateTime to)
        {
            var records = new List<PlayBackDeviceRecord>();
            var connection = DeviceConnection.Open(channel.CoupledDevice);
            if (connection == null)
                return records;
            using (connection)
            {
                try
                {
                    connection.Send("RECORDS", Number(channel), from.Ticks.ToString(CultureInfo.InvariantCulture), to.Ticks.ToString(CultureInfo.InvariantCulture));
                    for (var fields = connection.ReceiveAnswer(); fields != null && fields[0] == "RECORD"; fields = connection.ReceiveAnswer())
                        records.Add(new PlayBackDeviceRecord(channel, new DateTime(long.Parse(fields[1], CultureInfo.InvariantCulture)), new DateTime(long.Parse(fields[2], CultureInfo.InvariantCulture))));
                }
                catch (IOException)
                {
                }
            }
            return records;
        }

        /// <summary>
        /// Plays the recording from the time on; hwnd is the window the renderer would draw into
        /// (the stand-in devices give no picture, only the frames' times).
        /// </summary>
        public void StartPlaybackByTime(IntPtr hwnd, DateTime time)
        {
            StopPlayBack();
            var connection = DeviceConnection.Open(CoupledChannel.CoupledDevice);
            if (connection == null)
                return;
            lock (_lock)
            {
                _connection = connection;
                _speed = 0;
            }
            if (Send("PLAY", Number(CoupledChannel), time.Ticks.ToString(CultureInfo.InvariantCulture)))
                new Thread(() => Receive(connection)) { IsBackground = true }.Start();
        }

        public void StopPlayBack()
        {
            lock (_lock)
            {
                if (_connection == null)
                    return;
                _connection.Dispose();
                _connection = null;
            }
        }

        public void PausePlayBack(bool pause)
        {
            Send("PAUSE", pause ? "1" : "0");
        }

        public bool FastPlayBack()
        {
            return ChangeSpeed(1);
        }

        public bool SlowPlayBack()
        {
            return ChangeSpeed(-1);
        }

        private bool ChangeSpeed(int step)
        {
            lock (_lock)
            {
                if (_speed + step < MinSpeed || _speed + step > MaxSpeed || !Send("SPEED", (_speed + step).ToString(CultureInfo.InvariantCulture)))
                    return false;
                _speed += step;
                return true;
            }
        }

        private bool Send(params string[] fields)
        {
            lock (_lock)
            {
                if (_connection == null)
                    return false;
                try
                {
                    _connection.Send(fields);
                    return true;
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException)
                {
                    return false;
                }
            }
        }

        private void Receive(DeviceConnection connection)
        {
            try
            {
                for (var fields = connection.ReceiveAnswer(); fields != null && fields[0] == "FRAME"; fields = connection.ReceiveAnswer())
                {
                    var handler = NewFrameInfo;
                    if (handler != null && _connection == connection)
                        handler(this, new FrameInfoEventArgs(new DateTime(long.Parse(fields[1], CultureInfo.InvariantCulture))));
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // StopPlayBack closed the session.
            }
        }

        private static string Number(IChannel channel)
        {
            return ((Channel)channel).Number.ToString(CultureInfo.InvariantCulture);
        }
    }
}
