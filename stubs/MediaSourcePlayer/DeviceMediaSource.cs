// Stand-in for the video renderer MediaSourcePlayer (not rebuilt): it draws nothing. The media
// source of one stream of a channel takes the stream from the device (its protocol: "LOGIN user
// password", the report up to "END", then "STREAM number streamType", answered by
// "FRAME number data" lines) and counts the frames it would draw.
using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace MediaSourcePlayer.MediaSource
{
    public class DeviceMediaSource : IMediaSource
    {
        private readonly string _ip, _userName, _password, _channelNumber, _streamType;
        private readonly int _port;
        private readonly object _lock = new object();
        private TcpClient _client;
        private int _drawnFrames;

        public DeviceMediaSource(string ip, int port, string userName, string password, int channelNumber, string streamType)
        {
            _ip = ip;
            _port = port;
            _userName = userName ?? string.Empty;
            _password = password ?? string.Empty;
            _channelNumber = channelNumber.ToString();
            _streamType = streamType;
        }

        public bool IsPlaying
        {
            get { lock (_lock) return _client != null; }
        }

        public int DrawnFrames
        {
            get { return Volatile.Read(ref _drawnFrames); }
        }

        public void Play()
        {
            lock (_lock)
            {
                if (_client != null)
                    return;
                _client = new TcpClient();
                var client = _client;
                new Thread(() => Draw(client)) { IsBackground = true }.Start();
            }
        }

        public void Stop()
        {
            lock (_lock)
            {
                if (_client == null)
                    return;
                _client.Close();
                _client = null;
            }
        }

        private void Draw(TcpClient client)
        {
            try
            {
                client.Connect(_ip, _port);
                var stream = client.GetStream();
                var reader = new StreamReader(stream, new UTF8Encoding(false));
                var writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
                writer.WriteLine("LOGIN\t" + _userName + "\t" + _password);
                var line = reader.ReadLine();
                if (line == null || !line.StartsWith("OK"))
                    return;
                while (line != null && line != "END")
                    line = reader.ReadLine();
                writer.WriteLine("STREAM\t" + _channelNumber + "\t" + _streamType);
                for (line = reader.ReadLine(); line != null; line = reader.ReadLine())
                {
                    var fields = line.Split('\t');
                    if (fields[0] == "FRAME" && fields[1] == _channelNumber)
                        Interlocked.Increment(ref _drawnFrames);
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
            {
                // Stopped, or the device is gone.
            }
            finally
            {
                client.Close();
            }
        }
    }
}
