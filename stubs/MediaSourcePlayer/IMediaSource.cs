// Stand-in for MediaSourcePlayer.MediaSource.IMediaSource of the video renderer (not rebuilt): the
// media source of a stream, named by the stream view models.
namespace MediaSourcePlayer.MediaSource
{
    public interface IMediaSource
    {
    }
}
