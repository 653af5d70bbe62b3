/*
 * Enumerations for device, channel and stream status, device and stream types and alarm kinds,
 * plus a display title for each stream type. DeviceTypes and StreamTypes are backed by long so
 * their values cast straight to and from database ids, as ChannelRepository does with
 * rec_streamtype_id.
 */
namespace Entities.DeviceOriented
{
    public enum DeviceStatuses
    {
        Unknown,
        Connected,
        Disconnected,
        AuthorizationFailed
    }

    public enum ChannelStatuses
    {
        Unknown,
        Connected,
        Disconnected
    }

    public enum StreamStatuses
    {
        Unknown,
        Connected,
        Disconnected
    }

    /// <summary>
    /// Each value is the id of its device_type row.
    /// </summary>
    public enum DeviceTypes : long
    {
        Camera = 1,
        VideoRecorder = 2
    }

    /// <summary>
    /// Each value is the id of its stream_type row (channels.rec_streamtype_id).
    /// </summary>
    public enum StreamTypes : long
    {
        /// <summary>
        /// Unknown is 0, the default of any StreamTypes field, so a RecordStreamType never set
        /// reads as Unknown.
        /// </summary>
        Unknown = 0,
        Primary = 1,
        Secondary = 2,
        Extra = 3
    }

    public enum AlarmEventTypes
    {
        AlarmInput,
        MotionDetection,
        External
    }

    public static class StreamTypesExtensions
    {
        public static string GetTitleString(this StreamTypes streamType)
        {
            switch (streamType)
            {
                case StreamTypes.Primary:
                    return "Основной поток";
                case StreamTypes.Secondary:
                    return "Дополнительный поток";
                case StreamTypes.Extra:
                    return "Третий поток";
                // Unknown and any numeric value without a case, such as (StreamTypes)7, fall to
                // this title.
                default:
                    return "Неизвестный поток";
            }
        }
    }
}
