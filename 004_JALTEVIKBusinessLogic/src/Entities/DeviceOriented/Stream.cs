/*
 * An immutable IStream that records only which stream type it is, set once by the constructor.
 */
namespace Entities.DeviceOriented
{
    public class Stream : IStream
    {
        public Stream(StreamTypes streamType)
        {
            StreamType = streamType;
        }

        public StreamTypes StreamType { get; private set; }
    }
}
