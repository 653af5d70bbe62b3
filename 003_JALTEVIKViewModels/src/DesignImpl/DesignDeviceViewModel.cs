/*
 * Implements IDeviceViewModel over fixed sample data. The constructor sets a Connected status, a
 * FakeDevice model, a fixed device-type string and five channel view models. The properties then
 * read those values back, and Name passes straight through to the fake device model.
 */
using System.Collections.Generic;
using Entities.DeviceOriented;
using DevExpress.Xpf.Mvvm;
using JALTEVIK.Utils;

namespace JALTEVIK.ViewModels.DesignImpl
{
    class DesignDeviceViewModel : IDeviceViewModel
    {
        public DesignDeviceViewModel()
        {
           // Status is assigned only here and has no setter, so it stays Connected for the
           // object's lifetime.
           _status = DeviceStatuses.Connected;
            _deviceModel = new Entities.DeviceOriented.Fakes.FakeDevice();
            _deviceType = "Камера";

            // Five new DesignChannelViewModel entries are added, so ChannelCollection always
            // yields exactly five items.
            _channelCollection = new List<IChannelViewModel>();
            for (int i = 0; i < 5; i++)
            {
                _channelCollection.Add(new DesignChannelViewModel());
            }
        }

        #region Заглушка

        private IDevice _deviceModel;
        public IDevice DeviceModel
        {
            get { return _deviceModel; }
        }
        private List<IChannelViewModel> _channelCollection;
        public IEnumerable<IChannelViewModel> ChannelCollection
        {
            get { return _channelCollection; }
        }

        #endregion

        #region Реализация IDeviceViewModel

        private string _name;
        public string Name
        {
            // Name reads and writes the wrapped device model rather than a field, so an assigned
            // name lands on the FakeDevice created in the constructor.
            get { return _deviceModel.Name; }
            set { _deviceModel.Name = value; }
        }

        private DeviceStatuses _status;
        public DeviceStatuses Status
        {
            get { return _status; }
        }

        private string _deviceType;
        public string DeviceType
        {
            get { return _deviceType; }
        }


        public DelegateCommand ReconnectDeviceCommand { get; private set; }

        public void SaveChanges(string name)
        {
            throw new System.NotImplementedException();
        }

        public string Ip { get; private set; }
        public int Port { get; private set; }
        public string Login { get; private set; }
        public string Serial { get; private set; }
        public int AlarmInPortNum { get; private set; }
        public int AlarmOutPortNum { get; private set; }
        public string Password { get; private set; }
        public string ModelName { get; private set; }

        /// <summary>
        /// Returns null for every column name, so no property ever reports a validation message.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                return null;
            }
        }

        public string Error { get; private set; }

        #endregion
    }
}
