namespace JALTEVIK.ViewModels.DeviceConfig
{
    /// <summary>
    /// A channel row of the device settings: the name to store (the channel's own when none is given).
    /// </summary>
    public class ChannelInfo
    {
        public ChannelInfo(IChannelViewModel channelViewModel, string name)
        {
            ChannelViewModel = channelViewModel;
            Name = name ?? channelViewModel.Name;
        }

        public IChannelViewModel ChannelViewModel { get; private set; }
        public string Name { get; set; }
    }
}
