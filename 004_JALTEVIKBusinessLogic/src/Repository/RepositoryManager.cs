using JALTEVIK.BusinessLogic.Repository.Interfaces;

namespace JALTEVIK.BusinessLogic.Repository
{
    public class RepositoryManager : IRepositoryManager
    {
        public RepositoryManager()
        {
            SystemLogSettingRepository = new SystemLogSettingRepository();
            SessionLogSettingRepository = new SessionLogSettingRepository();
            DeviceRepository = new DeviceRepository();
            ChannelRepository = new ChannelRepository();
        }

        public ISystemLogSettingRepository SystemLogSettingRepository { get; private set; }
        public ISessionLogSettingRepository SessionLogSettingRepository { get; private set; }
        public IDeviceRepository DeviceRepository { get; private set; }
        public IChannelRepository ChannelRepository { get; private set; }
    }
}
