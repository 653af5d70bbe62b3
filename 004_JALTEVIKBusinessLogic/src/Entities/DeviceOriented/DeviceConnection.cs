using System;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace Entities.DeviceOriented
{
    /// <summary>
    /// A TCP session with a device: lines of tab-separated fields, UTF-8. The program logs in with
    /// "LOGIN user password"; the device answers "DENIED", or "OK type alarmInputs", one
    /// "CHANNEL number name status streamTypes" line a channel and "END", and then reports
    /// "ALARM input 1|0" and "MOTION channel 1|0" while the session lasts.
    /// </summary>
    public class DeviceConnection : IDisposable
    {
        private readonly TcpClient _client;
        private readonly StreamReader _reader;
        private readonly StreamWriter _writer;

        internal DeviceConnection(string ip, int port)
        {
            _client = new TcpClient(ip, port);
            var stream = _client.GetStream();
            _reader = new StreamReader(stream, new UTF8Encoding(false));
            _writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
        }

        /// <summary>
        /// A session of its own with the device, logged in and past the channel report; null when
        /// the device cannot be reached or refuses the login.
        /// </summary>
        internal static DeviceConnection Open(IDevice device)
        {
            DeviceConnection connection = null;
            try
            {
                connection = new DeviceConnection(device.IP, device.Port);
                connection.Send("LOGIN", device.UserName ?? string.Empty, device.Password ?? string.Empty);
                var fields = connection.Receive();
                if (fields != null && fields[0] == "OK")
                {
                    while (fields != null && fields[0] != "END")
                        fields = connection.Receive();
                    if (fields != null)
                        return connection;
                }
            }
            catch (Exception e) when (e is IOException || e is SocketException)
            {
            }
            if (connection != null)
                connection.Dispose();
            return null;
        }

        internal void Send(params string[] fields)
        {
            _writer.WriteLine(string.Join("\t", fields));
        }

        /// <summary>
        /// The fields of the next line, or null when the device has closed the session.
        /// </summary>
        internal string[] Receive()
        {
            var line = _reader.ReadLine();
            return line == null ? null : line.Split('\t');
        }

        /// <summary>
        /// The fields of the next line that answers a request, past the ALARM and MOTION lines every
        /// logged-in session also carries; null when the device has closed the session.
        /// </summary>
        internal string[] ReceiveAnswer()
        {
            var fields = Receive();
            while (fields != null && (fields[0] == "ALARM" || fields[0] == "MOTION"))
                fields = Receive();
            return fields;
        }

        public void Dispose()
        {
            _client.Close();
        }
    }

    /// <summary>
    /// Named by the integration-client device's contract; devices of every vendor use
    /// DeviceConnection.
    /// </summary>
    public class VendorFactory
    {
    }
}
