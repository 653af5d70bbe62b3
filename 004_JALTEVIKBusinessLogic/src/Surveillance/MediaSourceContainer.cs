using Entities.DeviceOriented;
using MediaSourcePlayer.MediaSource;

namespace JALTEVIK.BusinessLogic
{
    /// <summary>
    /// One stream of a cell's channel with the media source that plays it: the choice of a cell's stream.
    /// </summary>
    public class MediaSourceContainer
    {
        public MediaSourceContainer(IChannel channel, IStream stream)
        {
            Stream = stream;
            var device = channel.CoupledDevice;
            var number = channel is Channel ? ((Channel)channel).Number : 0;
            MediaSource = new DeviceMediaSource(device.IP, device.Port, device.UserName, device.Password, number, stream.StreamType.ToString());
        }

        public IStream Stream { get; private set; }
        public IMediaSource MediaSource { get; private set; }
    }
}
