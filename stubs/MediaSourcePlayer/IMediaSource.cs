// Stand-in for MediaSourcePlayer.MediaSource.IMediaSource of the video renderer (not rebuilt): the
// media source of a stream, named by the stream view models and played by the live-view cells.
namespace MediaSourcePlayer.MediaSource
{
    public interface IMediaSource
    {
        bool IsPlaying { get; }
        /// <summary>The frames drawn since the source was made.</summary>
        int DrawnFrames { get; }
        void Play();
        void Stop();
    }
}
