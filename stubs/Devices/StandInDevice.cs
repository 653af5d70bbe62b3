// Stand-in for a camera or recorder (a device, not rebuilt): it listens on a loopback address of
// this machine and speaks the program's device protocol (Entities.DeviceOriented.DeviceConnection):
// it checks the login, reports its type, alarm inputs, channels with their status and streams,
// and sends alarm-input and motion events to every logged-in session; a session that asks for a
// channel's stream gets its frames. It keeps the recordings it is given (a frame every 100 ms),
// lists them, sends their frames and plays them back frame by frame (pause, speed -3..3), and
// says which days of a month hold recordings.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public sealed class StandInDevice : IDisposable
    {
        private readonly string _login;
        private readonly string _password;
        private readonly int _channels;
        private readonly int _alarmInputs;
        private readonly TcpListener _listener;
        private readonly List<StreamWriter> _sessions = new List<StreamWriter>();
        private readonly List<Tuple<int, DateTime, DateTime>> _recordings = new List<Tuple<int, DateTime, DateTime>>();

        /// <summary>
        /// A device at address (127.x.x.x) on a free port: a camera when it has one channel, a
        /// recorder when it has more.
        /// </summary>
        public StandInDevice(string address, string login, string password, int channels, int alarmInputs)
        {
            Address = address;
            _login = login;
            _password = password;
            _channels = channels;
            _alarmInputs = alarmInputs;
            _listener = new TcpListener(IPAddress.Parse(address), 0);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public string Address { get; private set; }
        public int Port { get; private set; }

        public void RaiseAlarmInput(int input, bool active)
        {
            Send("ALARM", input, active);
        }

        public void RaiseMotion(int channel, bool active)
        {
            Send("MOTION", channel, active);
        }

        /// <summary>
        /// The device keeps a recording of the channel from start to end.
        /// </summary>
        public void AddRecording(int channel, DateTime start, DateTime end)
        {
            lock (_recordings)
                _recordings.Add(Tuple.Create(channel, start, end));
        }

        public void Dispose()
        {
            _listener.Stop();
            lock (_sessions)
                foreach (var session in _sessions)
                    session.BaseStream.Close();
        }

        private void Send(string kind, int number, bool active)
        {
            lock (_sessions)
                foreach (var session in _sessions)
                    lock (session) // the session's STREAM and PLAY threads write to it too
                        session.WriteLine(kind + "\t" + number + "\t" + (active ? "1" : "0"));
        }

        // A frame of the channel's stream every 100 ms, "FRAME number data" (data in base64, naming
        // the stream type asked for), while the session lasts.
        private static void Stream(StreamWriter writer, string channel, string streamType)
        {
            try
            {
                for (var frame = 0; ; frame++)
                {
                    lock (writer)
                        writer.WriteLine("FRAME\t" + channel + "\t" + Convert.ToBase64String(Encoding.ASCII.GetBytes(streamType + " frame " + frame + "\n")));
                    Thread.Sleep(100);
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The session is over.
            }
        }

        private List<Tuple<int, DateTime, DateTime>> Recordings(int channel, DateTime from, DateTime to)
        {
            lock (_recordings)
                return _recordings.Where(r => r.Item1 == channel && r.Item3 > from && r.Item2 < to).OrderBy(r => r.Item2).ToList();
        }

        // "FRAME ticks data" for each frame of the channel's recordings from 'from' to 'to'.
        private IEnumerable<string> Frames(int channel, DateTime from, DateTime to)
        {
            foreach (var recording in Recordings(channel, from, to))
                for (var frame = 0; recording.Item2.AddMilliseconds(frame * 100) < recording.Item3; frame++)
                {
                    var time = recording.Item2.AddMilliseconds(frame * 100);
                    if (time >= from && time < to)
                        yield return "FRAME\t" + time.Ticks + "\t" + Convert.ToBase64String(Encoding.ASCII.GetBytes("frame " + frame + "\n"));
                }
        }

        // Plays the recorded frames from 'from' on, one a 100 ms at speed 0, until the session ends.
        private void Play(StreamWriter writer, int[] state, int channel, DateTime from)
        {
            try
            {
                foreach (var frame in Frames(channel, from, DateTime.MaxValue))
                {
                    while (state[0] == 1)
                        Thread.Sleep(20);
                    lock (writer)
                        writer.WriteLine(frame);
                    Thread.Sleep((int)(100 * Math.Pow(2, -state[1])));
                }
                lock (writer)
                    writer.WriteLine("END");
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The session is over.
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // Stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            var stream = client.GetStream();
            var reader = new StreamReader(stream, new UTF8Encoding(false));
            var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
            try
            {
                var request = (reader.ReadLine() ?? string.Empty).Split('\t');
                if (request.Length != 3 || request[0] != "LOGIN" || request[1] != _login || request[2] != _password)
                {
                    writer.WriteLine("DENIED");
                    return;
                }
                lock (_sessions)
                {
                    writer.WriteLine("OK\t" + (_channels == 1 ? "Camera" : "VideoRecorder") + "\t" + _alarmInputs);
                    foreach (var number in Enumerable.Range(1, _channels))
                        writer.WriteLine("CHANNEL\t" + number + "\tКанал " + number + "\tConnected\tPrimary,Secondary");
                    writer.WriteLine("END");
                    _sessions.Add(writer);
                }
                var playback = new int[2]; // the session's playback: paused (1), speed
                for (var line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    var fields = line.Split('\t');
                    if (fields[0] == "STREAM" && fields.Length == 3)
                        new Thread(() => Stream(writer, fields[1], fields[2])) { IsBackground = true }.Start();
                    else if (fields[0] == "RECORDS" || fields[0] == "FETCH")
                        lock (writer)
                        {
                            var channel = int.Parse(fields[1]);
                            DateTime from = new DateTime(long.Parse(fields[2])), to = new DateTime(long.Parse(fields[3]));
                            foreach (var answer in fields[0] == "FETCH" ? Frames(channel, from, to)
                                     : Recordings(channel, from, to).Select(r => "RECORD\t" + r.Item2.Ticks + "\t" + r.Item3.Ticks))
                                writer.WriteLine(answer);
                            writer.WriteLine("END");
                        }
                    else if (fields[0] == "PLAY")
                        new Thread(() => Play(writer, playback, int.Parse(fields[1]), new DateTime(long.Parse(fields[2])))) { IsBackground = true }.Start();
                    else if (fields[0] == "PAUSE" || fields[0] == "SPEED")
                        playback[fields[0] == "PAUSE" ? 0 : 1] = int.Parse(fields[1]);
                    else if (fields[0] == "MONTH") // "MONTH number year month": "DAYS d,d,..." (the days holding recordings)
                        lock (writer)
                        {
                            var first = new DateTime(int.Parse(fields[2]), int.Parse(fields[3]), 1);
                            writer.WriteLine("DAYS\t" + string.Join(",", Enumerable.Range(1, DateTime.DaysInMonth(first.Year, first.Month))
                                .Where(day => Recordings(int.Parse(fields[1]), first.AddDays(day - 1), first.AddDays(day)).Count > 0)));
                        }
                }
            }
            catch (Exception e) when (e is IOException || e is ObjectDisposedException)
            {
                // The program or Dispose closed the session.
            }
            finally
            {
                lock (_sessions)
                    _sessions.Remove(writer);
                client.Close();
            }
        }
    }
}
