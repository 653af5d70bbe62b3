/*
 * Declares a stream view model over an IStream: status, stream type and a settable media source.
 */
using Entities.DeviceOriented;
using MediaSourcePlayer.MediaSource;

namespace JALTEVIK.ViewModels.Surveillance
{
    public interface IStreamViewModel
    {
        IStream StreamModel { get; }
        StreamStatuses Status { get; }
        StreamTypes StreamType { get; }
        IMediaSource MediaSource { get; set; }
    }
}
