/*
 * Wraps one stream of a channel. Status is derived from the channel's status, not from the stream
 * itself. MediaSource is built from a MediaSourceContainer on the first read and then cached; the
 * setter replaces the cached source.
 */
using Entities.DeviceOriented;
using JALTEVIK.BusinessLogic;
using MediaSourcePlayer.MediaSource;

namespace JALTEVIK.ViewModels.Surveillance
{
    /// <summary>
    /// One stream of a channel; its media source is made when first asked for.
    /// </summary>
    public class StreamViewModel : IStreamViewModel
    {
        private readonly IChannel _channel;
        private IMediaSource _mediaSource;

        public StreamViewModel(IChannel channel, IStream stream)
        {
            _channel = channel;
            StreamModel = stream;
        }

        public IStream StreamModel { get; private set; }

        public StreamStatuses Status
        {
            get
            {
                // Example: a Connected channel gives Connected for every one of its streams; any
                // status other than Connected or Disconnected gives Unknown.
                switch (_channel.Status)
                {
                    case ChannelStatuses.Connected:
                        return StreamStatuses.Connected;
                    case ChannelStatuses.Disconnected:
                        return StreamStatuses.Disconnected;
                    default:
                        return StreamStatuses.Unknown;
                }
            }
        }

        public StreamTypes StreamType
        {
            get { return StreamModel.StreamType; }
        }

        public IMediaSource MediaSource
        {
            // After the setter stores null, the next read builds a new source from the channel and
            // stream.
            get { return _mediaSource ?? (_mediaSource = new MediaSourceContainer(_channel, StreamModel).MediaSource); }
            set { _mediaSource = value; }
        }
    }
}
