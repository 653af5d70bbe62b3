using System;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// Where a device answers, and the login to try on it (none for a device found by a search).
    /// </summary>
    public class DeviceSearchInfo
    {
        public DeviceSearchInfo(string ip, int port, string user, string password)
        {
            IpAddress = ip;
            Port = port;
            User = user;
            Password = password;
        }

        public string IpAddress { get; private set; }
        public int Port { get; private set; }
        public string User { get; private set; }
        public string Password { get; private set; }
    }

    public class SearchDevicesEventArgs : EventArgs
    {
        public SearchDevicesEventArgs(DeviceSearchInfo deviceSearchInfo)
        {
            DeviceSearchInfo = deviceSearchInfo;
        }

        public DeviceSearchInfo DeviceSearchInfo { get; private set; }
    }
}
