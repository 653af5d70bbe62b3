/*
 * A timer runs Check at once and then every second. Check also runs after PlanChanged and after
 * each manual or alarm start or stop. Under the lock, Check starts a recording for each connected
 * channel that is wanted and not yet recorded. It stops each recording whose channel is gone, is
 * no longer wanted or whose session has ended, and it raises the collected status changes after
 * leaving the lock. Each Recording owns its device session, its file and a background thread that
 * writes frames; Stop closes all three and stores the stop time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic.Archive.Interfaces;
using JALTEVIK.BusinessLogic.Repository;

namespace JALTEVIK.BusinessLogic.Archive
{
    /// <summary>
    /// Starts and stops the recording of each channel of the perimeter as the record planner says,
    /// checking every second and when the plan changes. A recording is a file in the channel's
    /// record folder with a record_file row: the frames the device streams on a session of its own
    /// ("STREAM number streamType" after the login, answered by "FRAME number data" lines), each
    /// kept with the time it came (DateTime ticks, 8 bytes; length, 4 bytes; data), so that an
    /// export takes the frames of its time range.
    /// </summary>
    public class RecordService : IRecordService, IDisposable
    {
        private readonly IArchiveSettings _archiveSettings;
        private readonly RecordPlanner _recordPlanner;
        private readonly ISystemPerimeter _systemPerimeter;
        private readonly RecordFileRepository _recordFileRepository = new RecordFileRepository();
        /// <summary>
        /// Maps a channel id to its running recording; a channel is recording exactly when it has
        /// an entry.
        /// </summary>
        private readonly Dictionary<long, Recording> _recordings = new Dictionary<long, Recording>();
        private readonly HashSet<long> _manualChannelIds = new HashSet<long>();
        private readonly List<long> _alarmChannelIds = new List<long>(); // a channel once for each alarm recording it
        /// <summary>
        /// Guards the recordings and both request collections against the timer thread and callers.
        /// </summary>
        private readonly object _lock = new object();
        private readonly Timer _timer;

        public RecordService(IArchiveSettings archiveSettings, RecordPlanner recordPlanner, ISystemPerimeter systemPerimeter)
        {
            _archiveSettings = archiveSettings;
            _recordPlanner = recordPlanner;
            _systemPerimeter = systemPerimeter;
            _recordPlanner.PlanChanged += (sender, e) => Check();
            // Due time 0 and period 1000 ms, so the first Check runs right away on a pool thread.
            _timer = new Timer(state => Check(), null, 0, 1000);
        }

        public event EventHandler<ChannelRecordStatusChangedEventArgs> ChannelRecordStatusChanged;

        public bool IsRecording(long channelId)
        {
            lock (_lock)
            {
                return _recordings.ContainsKey(channelId);
            }
        }

        /// <summary>Records the channel, whatever the plan says, until StopManualRecord.</summary>
        public void StartManualRecord(long channelId)
        {
            lock (_lock)
            {
                // A set: starting twice counts as one request, and one stop clears it.
                _manualChannelIds.Add(channelId);
            }
            Check();
        }

        public void StopManualRecord(long channelId)
        {
            lock (_lock)
            {
                _manualChannelIds.Remove(channelId);
            }
            Check();
        }

        /// <summary>Records the channel for an alarm reaction until its StopAlarmRecord; the live view's manual stop leaves it.</summary>
        public void StartAlarmRecord(long channelId)
        {
            lock (_lock)
            {
                // A list: two alarms add two entries, and after one StopAlarmRecord the channel is
                // still wanted until the other stops.
                _alarmChannelIds.Add(channelId);
            }
            Check();
        }

        public void StopAlarmRecord(long channelId)
        {
            lock (_lock)
            {
                _alarmChannelIds.Remove(channelId);
            }
            Check();
        }

        public void Dispose()
        {
            _timer.Dispose();
            lock (_lock)
            {
                // Stops each recording and stores its stop time, but raises no status event.
                foreach (var channelId in _recordings.Keys.ToList())
                {
                    Stop(channelId);
                }
            }
        }

        private void Check()
        {
            var changes = new List<ChannelRecordStatusChangedEventArgs>();
            lock (_lock)
            {
                var now = DateTime.Now;
                // Takes a snapshot of the devices; only Channel instances are considered.
                var channels = _systemPerimeter.DeviceCollection.ToList().SelectMany(d => d.Channels).OfType<Channel>().ToList();
                foreach (var channel in channels)
                {
                    var record = channel.CoupledDevice.Status == DeviceStatuses.Connected && IsWanted(channel.Id, now);
                    // A failed Start adds no event, and the next Check tries again.
                    if (record && !_recordings.ContainsKey(channel.Id) && Start(channel, now))
                    {
                        changes.Add(new ChannelRecordStatusChangedEventArgs(channel.Id, true));
                    }
                }
                foreach (var channelId in _recordings.Keys.ToList())
                {
                    // The device status is not checked here: a recording of a disconnected device
                    // stops once its thread has set Ended.
                    if (!(channels.Any(c => c.Id == channelId) && IsWanted(channelId, now))
                        || _recordings[channelId].Ended)
                    {
                        Stop(channelId);
                        changes.Add(new ChannelRecordStatusChangedEventArgs(channelId, false));
                    }
                }
            }
            // The handlers run outside the lock, in the order the changes were found, starts
            // before stops.
            var handler = ChannelRecordStatusChanged;
            if (handler != null)
            {
                changes.ForEach(e => handler(this, e));
            }
        }

        // Recorded by hand, for an alarm or by the plan.
        private bool IsWanted(long channelId, DateTime now)
        {
            // Manual and alarm requests are checked first; the planner is asked only when neither
            // holds.
            return _manualChannelIds.Contains(channelId) || _alarmChannelIds.Contains(channelId) || _recordPlanner.IsRecordTime(channelId, now);
        }

        private bool Start(Channel channel, DateTime now)
        {
            var folder = _archiveSettings.GetRecordFolder(channel.Id).Path;
            // The name is the channel id, the start time as yyyyMMdd_HHmmss and the .rec suffix,
            // so channel 7 gets 7_ followed by that time.
            var path = Path.Combine(folder, channel.Id + "_" + now.ToString("yyyyMMdd_HHmmss") + ".rec");
            var connection = DeviceConnection.Open(channel.CoupledDevice);
            if (connection == null)
            {
                return false;
            }
            try
            {
                Directory.CreateDirectory(folder);
                // The STREAM request goes out before the file exists. If creating the file or the
                // record_file row fails with a caught exception, the connection is disposed and
                // false is returned.
                connection.Send("STREAM", channel.Number.ToString(), channel.RecordStreamType.ToString());
                var recording = new Recording(connection, new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read),
                    _recordFileRepository.Add(channel.Id, path, now));
                _recordings[channel.Id] = recording;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is System.Net.Sockets.SocketException)
            {
                connection.Dispose();
                return false;
            }
        }

        private void Stop(long channelId)
        {
            var recording = _recordings[channelId];
            _recordings.Remove(channelId);
            // Close waits for the writer thread, so the stop time is stored after the last frame
            // is written.
            recording.Close();
            _recordFileRepository.SetStop(recording.RecordFileId, DateTime.Now);
        }

        // One recording: a thread writes each frame line's time and data to the file until the session ends.
        private sealed class Recording
        {
            private readonly DeviceConnection _connection;
            private readonly FileStream _file;
            private readonly Thread _thread;

            public Recording(DeviceConnection connection, FileStream file, long recordFileId)
            {
                _connection = connection;
                _file = file;
                RecordFileId = recordFileId;
                _thread = new Thread(Write) { IsBackground = true };
                _thread.Start();
            }

            public long RecordFileId { get; private set; }
            /// <summary>
            /// Set by the writer thread once it leaves its loop, whether the session ended or a
            /// caught exception stopped it.
            /// </summary>
            public bool Ended { get; private set; }

            public void Close()
            {
                // The session is disposed before Join and the file after it, so the file stays
                // open for as long as the writer thread runs.
                _connection.Dispose();
                _thread.Join();
                _file.Dispose();
            }

            private void Write()
            {
                try
                {
                    for (var fields = _connection.Receive(); fields != null; fields = _connection.Receive())
                    {
                        // Other lines, and FRAME lines without exactly three fields, are skipped.
                        if (fields[0] == "FRAME" && fields.Length == 3)
                        {
                            var data = Convert.FromBase64String(fields[2]);
                            // Each frame takes 12 bytes more than its data: 8 bytes of receive
                            // time as ticks and 4 of length, in the machine's byte order. A
                            // 100-byte frame takes 112 bytes.
                            _file.Write(BitConverter.GetBytes(DateTime.Now.Ticks), 0, 8);
                            _file.Write(BitConverter.GetBytes(data.Length), 0, 4);
                            _file.Write(data, 0, data.Length);
                            // Flushing after each frame makes it visible to readers of the file
                            // right away.
                            _file.Flush();
                        }
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException)
                {
                    // Closed.
                }
                Ended = true;
            }
        }
    }
}
