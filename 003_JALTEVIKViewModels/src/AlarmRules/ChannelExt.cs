using System.Collections.ObjectModel;
using System.Linq;
using Entities.DeviceOriented;

namespace JALTEVIK.ViewModels.AlarmRules
{
    public class ChannelExt
    {
        public bool IsEnabled { get; set; }
        public IChannel Channel { get; private set; }

        public ChannelExt(IChannel channel, bool isEnabled = true)
        {
            IsEnabled = isEnabled;
            Channel = channel;
        }

        public static bool Contains(IChannel channel, ObservableCollection<ChannelExt> channels)
        {
            // Channels are matched by Id, not by GUID. The list is copied first so that the check
            // works on a snapshot.
            return channels.ToList().Exists(ch => ch.Channel.Id == channel.Id);
        }
    }
}
