namespace Entities.DeviceOriented
{
    /// <summary>
    /// One video stream a channel offers.
    /// </summary>
    public interface IStream
    {
        StreamTypes StreamType { get; }
    }
}
