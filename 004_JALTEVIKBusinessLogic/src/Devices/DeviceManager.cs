/*
 * Runs a UDP device search on the loopback interface. A start opens a fresh socket on a free local
 * port, sends one SEARCH datagram and leaves a background thread reading answers until that socket
 * is closed. Answers become DeviceSearchInfo values raised as NewDevice, posted to the starting
 * thread's synchronization context when there is one. Only the latest search's socket is kept, and
 * starting again or stopping closes the previous one, which ends its reader thread through the
 * exception it causes.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Entities.DeviceOriented;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// The network search: "SEARCH" goes to 127.0.0.1 at ApplicationSettings.DeviceSearchPort and
    /// each device answers "DEVICE ip port" (tab-separated), reported through NewDevice, in the
    /// context the search was started from, until the search stops.
    /// </summary>
    public class DeviceManager
    {
        private readonly object _lock = new object();
        private UdpClient _client;

        public event EventHandler<SearchDevicesEventArgs> NewDevice;

        public IDevice GetDevice(DeviceSearchInfo deviceSearchInfo)
        {
            return new Device(deviceSearchInfo.IpAddress, deviceSearchInfo.Port, deviceSearchInfo.User, deviceSearchInfo.Password);
        }

        public void StartSearchDevices()
        {
            // Port 0 lets the system pick a free port, so the replies to this request come back to
            // this socket.
            var client = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            lock (_lock)
            {
                if (_client != null)
                    _client.Close();
                _client = client;
            }
            // Captured on the starting thread so a UI caller receives NewDevice on its own thread;
            // without a context, handlers run on the reader thread.
            var context = SynchronizationContext.Current;
            new Thread(() => Receive(client, context)) { IsBackground = true }.Start();
            var request = Encoding.UTF8.GetBytes("SEARCH");
            client.Send(request, request.Length, new IPEndPoint(IPAddress.Loopback, ApplicationSettings.DeviceSearchPort));
        }

        public void StopSearchDevices()
        {
            lock (_lock)
            {
                if (_client != null)
                    _client.Close();
                _client = null;
            }
        }

        private void Receive(UdpClient client, SynchronizationContext context)
        {
            var sender = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                while (true)
                {
                    // Datagrams not starting with DEVICE are skipped; a DEVICE answer gives the IP
                    // in the second field and the port in the third, and no login.
                    var fields = Encoding.UTF8.GetString(client.Receive(ref sender)).Split('\t');
                    if (fields[0] != "DEVICE")
                        continue;
                    var found = new SearchDevicesEventArgs(new DeviceSearchInfo(fields[1], int.Parse(fields[2]), null, null));
                    if (context == null)
                        RaiseNewDevice(found);
                    else
                        context.Post(state => RaiseNewDevice(found), null);
                }
            }
            catch (Exception e) when (e is SocketException || e is ObjectDisposedException)
            {
                // The search was stopped.
            }
        }

        private void RaiseNewDevice(SearchDevicesEventArgs e)
        {
            var handler = NewDevice;
            if (handler != null)
                handler(this, e);
        }
    }
}
