// Stand-in for the network segment the cameras and recorders sit on: it answers the program's
// search ("SEARCH" to UDP 127.0.0.1 at the port of ApplicationSettings.DeviceSearchPort) with one
// "DEVICE address port" datagram for each stand-in device added to it, as devices answer a
// broadcast search.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Devices
{
    public sealed class StandInNetwork : IDisposable
    {
        private readonly UdpClient _client;
        private readonly List<StandInDevice> _devices = new List<StandInDevice>();

        /// <summary>
        /// Answers on searchPort, or on a free port when it is 0.
        /// </summary>
        public StandInNetwork(int searchPort)
        {
            _client = new UdpClient(new IPEndPoint(IPAddress.Loopback, searchPort));
            SearchPort = ((IPEndPoint)_client.Client.LocalEndPoint).Port;
            new Thread(Answer) { IsBackground = true }.Start();
        }

        public int SearchPort { get; private set; }

        public StandInDevice Add(StandInDevice device)
        {
            lock (_devices)
                _devices.Add(device);
            return device;
        }

        public void Dispose()
        {
            _client.Close();
            lock (_devices)
                _devices.ForEach(device => device.Dispose());
        }

        private void Answer()
        {
            var sender = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (true)
                {
                    if (Encoding.UTF8.GetString(_client.Receive(ref sender)) != "SEARCH")
                        continue;
                    lock (_devices)
                        foreach (var device in _devices)
                        {
                            var answer = Encoding.UTF8.GetBytes("DEVICE\t" + device.Address + "\t" + device.Port);
                            _client.Send(answer, answer.Length, sender);
                        }
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // Stopped.
            }
        }
    }
}
