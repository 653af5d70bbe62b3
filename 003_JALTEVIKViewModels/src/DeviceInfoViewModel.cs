/*
 * Wraps a DeviceSearchInfo for the search results: address and port are read straight from it,
 * while AlreadyInPerimeter is state held here, set from outside, and raises a change notification
 * so the row updates.
 */
using DevExpress.Xpf.Mvvm;
using JALTEVIK.BusinessLogic;

namespace JALTEVIK.ViewModels
{
    /// <summary>
    /// One device found by the network search.
    /// </summary>
    public class DeviceInfoViewModel : ViewModelBase
    {
        private bool _alreadyInPerimeter;

        public DeviceInfoViewModel(DeviceSearchInfo deviceInfo)
        {
            DeviceInfo = deviceInfo;
        }

        public DeviceSearchInfo DeviceInfo { get; private set; }

        public string IpAddress
        {
            get { return DeviceInfo.IpAddress; }
        }

        public int Port
        {
            get { return DeviceInfo.Port; }
        }

        public bool AlreadyInPerimeter
        {
            get { return _alreadyInPerimeter; }
            set
            {
                _alreadyInPerimeter = value;
                RaisePropertyChanged("AlreadyInPerimeter");
            }
        }
    }
}
